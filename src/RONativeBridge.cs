/*
 * Starts platform sign-in and remembers success in the login pref. Starts purchases and, once
 * paid, tells whichever of the game or home UI controllers exists.
 */
using UnityEngine;

// The bridge to the phone's sign-in and store.
public class RONativeBridge : PersistentSingleton<RONativeBridge> {
	public void Login(){
		PlatformServices.SignIn(success => {
			if(success){
				PlayerPrefs.SetInt("login", 1);
			}
		});
	}

	public void buyProduct(string sku){
		PlatformServices.Purchase(sku, paid => {
			if(!paid){
				return;
			}
			if(BUIController.Instance){
				BUIController.Instance.buySuccess();
			}else if(PBHomeController.Instance){
				PBHomeController.Instance.buySuccess();
			}
		});
	}
}
