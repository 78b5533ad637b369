/*
 * Scrolls the main texture of this renderer's own material instance, stepping the offset by xAdd
 * and yAdd every updateIntervelSecound seconds.
 */
using UnityEngine;
using System.Collections;

public class UvAnimation : MonoBehaviour {

	public Vector2 scale = new Vector2(1,1);
	float x,y;
	[Range(-1,1)]public float xAdd = 0.1f;
	[Range(-1,1)]public float yAdd = 0.1f;
	public float updateIntervelSecound = 0.05f; 
	
	private Material targetMaterial;
	void Awake() 
	{
		 targetMaterial = renderer.material; //메테리얼 얻기
		targetMaterial.SetTextureScale("_MainTex",scale);
	}
	void OnEnable()
	{
		StartCoroutine( UpdateUv() );
	}
	
	IEnumerator UpdateUv()
	{
		while( true )
		{
			var offset = new Vector2(x,y); 
			
			targetMaterial.SetTextureOffset("_MainTex",offset);
			
			// Example: a step of 0.1 every 0.05 s moves the offset 2 units per second. x and y are
			// kept in fields, so a restart continues from the last offset.
			x += xAdd;
			y += yAdd;
			
			yield return new WaitForSeconds( updateIntervelSecound );
		}
	}
}
