/*
 * Adds a private Positive method that quits through MainManager's ApplicationQuit.
 */
using UnityEngine;
using Cross ;

namespace Cross.Android {
	/// <summary>
	/// 
	/// Custom型終了ボタン
	/// 
	/// </summary>
	[ExecuteInEditMode]
	public class AndroidButtonDialogQuitCustom : AndroidButtonDialogQuit
	{

		private void Positive()
		{
			MainManager.instance.ApplicationQuit() ;

		}
	}
	
}
