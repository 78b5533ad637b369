/*
 * Sends a coupon code for the current user to the coupon endpoint and passes the boolean reply to
 * an optional callback. The model fields name the coupon group, the coupon row and the user.
 */
using UnityEngine;
using System;

public class UserCouponModel : BaseModel
{
	public int		cluster_id;		//	キャンペーンコード内、グループID
	public int		mst_coupon_id;	//	使用しているプログラム用クーポン情報
	public int		user_id;		//	ユーザー情報

	private static string RequestResourcePath = "/api/user_coupons/own";

	
	/// <summary>
	/// ユーザーがクーポン情報を送信する。（クーポン使用）
	/// </summary>
	public static void SendCode( string couponCode, Action<bool> onSuccess = null, Action<ZaldeTia.HTTP> onError = null )
	{
		WWWForm form = new WWWForm();
		form.AddField("code", couponCode );

		// Forwards the error when a handler is given and returns false, unlike the success path,
		// which returns true.
		Func<ZaldeTia.HTTP, bool> errorFunc = (error) =>{
			if (onError != null)
				onError (error);
			return false;
		};

		Net.HTTP.PostAndParse<bool>( RequestResourcePath, form, isSuccess => { if ( onSuccess != null ) onSuccess(isSuccess); return true; }, onError: errorFunc );
	}


}
