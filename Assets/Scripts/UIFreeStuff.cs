/*
 * Button handlers for the free-stuff panel. Each button plays a click sound, the like and share
 * buttons mark free-stuff slots 0 and 1 in GameManager, and a share callback pays out coins.
 */
using UnityEngine;

public class UIFreeStuff : MonoBehaviour {
	
	public void OnLikeFB(){
		SoundManager.Instance.PlayButtonClick();
				
		// open our facebook url
		Application.OpenURL( "https://www.facebook.com/samplepage/" );
		if (GameManager.Instance.GetFreeStuffStatus(0) == 0) {
			GameManager.Instance.SetFreeStuffStatus(0);
		}
	}//end OnLikeFB();
	
	public void OnShare(){
		SoundManager.Instance.PlayButtonClick();
		if (GameManager.Instance.GetFreeStuffStatus(1) == 0) {
			GameManager.Instance.SetFreeStuffStatus(1);
		}
	}//end OnShare(); 
	
	public void OnShareCallback( string message ){
		
		// Only a "completed" result adds 10 coins; any other message gives nothing.
		if( message == "completed" ){
			GameManager.Instance.AddCoin( 10 );
        }
		
		if( message == "cancelled" ){
			
		}
	}//end OnShareCallback();
	
	public void PlayCloseSound(){
		SoundManager.Instance.PlayButtonClick();
	}//end PlayCloseSound(); 
	
}//end UIFreeStuff{} 
