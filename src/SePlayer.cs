/*
 * Plays the configured sound effect on start. If interruptBgm is set and the clip exists, it
 * silences the music for the clip's length and then returns to the previous track.
 */
using UnityEngine;
using System.Collections;

public class SePlayer : MonoBehaviour
{
	[ SerializeField ]
	private SeManager.SeType	seType          =   SeManager.SeType.se_ui_yes ;
	[ SerializeField ]
	private bool				interruptBgm    =   false ;

	// Functions	-------------------------------

	private IEnumerator Start()
	{
		SeManager.instance.PlaySound( seType ) ;

		if( interruptBgm )
		{
			int					index	=	( int ) seType ;
			AudioClip []		ses		=	SeManager.instance.ses ;
			AudioClip			clip	=	( index < ses.Length && seType != SeManager.SeType.none ) ? ses[ index ] : null ;

			if( clip != null )
			{
				BgmManager.instance.Play( ( AudioClip ) null ) ;

				yield return new WaitForSeconds( clip.length ) ;

				BgmManager.instance.PlayPrevBgm() ;
			}
		}
	}
}
