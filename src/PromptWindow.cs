/*
 * Two-button prompt. ShowPrompt stores the text, button labels and callbacks, and Update copies
 * the text to the label every frame. Ok and Cancel run their callback when one is set and then
 * destroy the window, while HideWindow only deactivates it.
 */
using UnityEngine;
using System;
using PlayFab.ClientModels;

public class PromptWindow : MonoBehaviour {
  public UILabel msgLabel;
  public string msgText;
  public UILabel okLabel;
  public UILabel cancelLabel;
  private Action onOk;
  private Action onCancel;

  void Update() {
    msgLabel.text = msgText;
  }

  public void ShowPrompt( string msg, Action onOk, Action onCancel, string okLabel = "OK", string cancelLabel = "CANCEL" ) {
    msgText = msg;
    this.onOk = onOk;
    this.onCancel = onCancel;
    this.okLabel.text = okLabel;
    this.cancelLabel.text = cancelLabel;
  }

  public void Ok() {
    if( onOk != null )
      onOk();
    CloseWindow();
  }

  public void Cancel() {
    if( onCancel != null )
      onCancel();
    CloseWindow();
  }

  public void HideWindow() {
    this.gameObject.SetActive(false);
  }

	public void CloseWindow() {
		NGUITools.Destroy( this.gameObject );
  }

}
