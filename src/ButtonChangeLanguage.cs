/*
 * Switches the Dialogue System to the language code set in the inspector whenever ChangeLanguage
 * is called.
 */
using UnityEngine;

using AdvancedInspector;

using PixelCrushers;
using PixelCrushers.DialogueSystem;

[AdvancedInspector( ShowScript = false )]
public class ButtonChangeLanguage : MonoBehaviour {

	/// <summary>
	/// Passed to SetLanguage as is, with no checks here.
	/// </summary>
	[Inspect]
	public string languageCode;

	[Inspect( 1 )]
	public virtual void ChangeLanguage() {

		DialogueManager.SetLanguage( languageCode );

	} //endfunction


} //endclass
