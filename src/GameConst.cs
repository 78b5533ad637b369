/// <summary>
/// Holds shared game constants: party size, product names and store address, plus help and credit
/// page URLs rebuilt from the server configuration on each read.
/// </summary>
public class GameConst
{
	public const int MAX_PARTY_UNIT_NUM = 4;
	/// <summary>
	/// 3 is the last zero-based slot of a party of MAX_PARTY_UNIT_NUM units.
	/// </summary>
	public const int HELPER_CHARACTER_INDEX = 3;
	public const string PRODUCT_LONG_NAME = "ご当地大戦　天下統一スマッシュ";
	public const string PRODUCT_SHORT_NAME = "天スマ";
	public const string PRODUCT_NAME = "天下統一スマッシュ";

	//ストアURL
	public const string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.game";

	//ヘルプ・クレジット画面のURL
	public static string HELP_URL
	{
		get
		{
			return ServerConfig.ReviewMode ? ServerConfig.ServerBaseUrl + "/top/help" : ServerConfig.ServerBaseUrl + "/top/help";
		}
	}
	public static string CREDIT_URL
	{
		get
		{
			return ServerConfig.ReviewMode ? ServerConfig.ServerBaseUrl + "/top/credit" : ServerConfig.ServerBaseUrl + "/top/credit";
		}
	}
}
