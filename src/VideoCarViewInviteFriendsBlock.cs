/*
 * Gathers up to three friends and sends them to the server. When padsOnly is set they are typed
 * email addresses; otherwise they are contacts picked from the phone. Show clears the picked
 * contacts and resets the flags. Each Validate or pick call updates the stored value, and
 * CheckValid sets the error markers and allValid. OnYes hides the block, sends the friends and
 * continues only when allValid holds.
 */
using System;
using UnityEngine;

public class VideoCarViewInviteFriendsBlock : VideoCarViewBaseBlock
{
	public bool padsOnly;
	public UILabel contact1;
	public UILabel contact2;
	public UILabel contact3;
	public GameObject incorrectEmail1;
	public GameObject incorrectEmail2;
	public GameObject incorrectEmail3;
	MEPhoneContacts.ContactInfo contact1Info;
	MEPhoneContacts.ContactInfo contact2Info;
	MEPhoneContacts.ContactInfo contact3Info;
	private bool email1Valid;
	private bool email2Valid;
	private bool email3Valid;
	private bool allValid;

	private string email1 = string.Empty;
	private string email2 = string.Empty;
	private string email3 = string.Empty;

	Action onContinue;
	Action onCancel;

	public void Show(Action onContinue,Action onCancel)
	{
		ShowAnimation();
		gameObject.SetActive(true);

		contact1Info = null;
		contact2Info = null;
		contact3Info = null;

		this.onContinue = onContinue;
		this.onCancel = onCancel;

		email1Valid = false;
		email2Valid = true;
		email3Valid = true;

		CheckValid (true);
	}

	public void OnYes()
	{
		if (padsOnly) {
			Validate1Email (contact1.text);
			Validate2Email (contact2.text);
			Validate3Email (contact3.text);
		}else{
			// Picker mode reads nothing from the labels, so this only recomputes allValid from the
			// picked contacts.
			CheckValid ();
		}

		if (!allValid)
			return;


		HideAnimation (()=>{
			gameObject.SetActive(false);
		});

		if (padsOnly) {
			ServerCommon.SendContactMyFriends (email1, email2, email3);
		}else{
			ServerCommon.SendContactMyFriends (contact1Info, contact2Info, contact3Info);
		}

		if (onContinue != null)
			onContinue ();
	}

	public void OnNo()
	{
		HideAnimation (()=>{
			gameObject.SetActive(false);
		});

		if (onCancel != null)
			onCancel ();
	}
	void CheckValid(bool init = false)
	{

		if (padsOnly) {
			if (init) {
				incorrectEmail1.SetActive (false);
				incorrectEmail2.SetActive (false);
				incorrectEmail3.SetActive (false);
			} else {
				incorrectEmail1.SetActive (!email1Valid);
				incorrectEmail2.SetActive (!email2Valid);
				incorrectEmail3.SetActive (!email3Valid);
			}

			// When all three addresses are blank, the first flag is forced false, so at least one
			// address is needed even though a single blank slot counts as valid.
			if (string.IsNullOrEmpty (email1.Trim ()) && string.IsNullOrEmpty (email2.Trim ()) && string.IsNullOrEmpty (email3.Trim ())) {
				email1Valid = false;
			}

			if (email1Valid && email2Valid && email3Valid)
				allValid = true;
			else
				allValid = false;
		} else {
			if (init) {
				incorrectEmail1.SetActive (false);
				incorrectEmail2.SetActive (false);
				incorrectEmail3.SetActive (false);
			} else {
				// In picker mode the first marker doubles as the "nothing picked" warning, and one
				// picked contact is enough to make the block valid.
				incorrectEmail1.SetActive (false);

				if (contact1Info == null && contact2Info == null && contact3Info == null) {
					incorrectEmail1.SetActive (true);

					allValid = false;
				} else {
					allValid = true;
				}
			}
		}
	}

	public void OpenContact1()
	{
		// The picked contact is kept for sending and its name is shown. Cancelling the picker
		// leaves the previous choice in place.
		MEPhoneContacts.PickContact ((info) => {
			contact1Info = info;
			contact1.text = info.name;
		}, ()=> {
		});
	}

	public void OpenContact2()
	{
		MEPhoneContacts.PickContact ((info) => {
			contact2Info = info;
			contact2.text = info.name;
		}, ()=> {
		});
	}
	public void OpenContact3()
	{
		MEPhoneContacts.PickContact ((info) => {
			contact3Info = info;
			contact3.text = info.name;
		}, ()=> {
		});
	}

	public void Validate1Email(string email)
	{
		// A blank slot is valid, while a non-blank one must pass the email check. The trimmed text
		// is stored either way.
		if (!string.IsNullOrEmpty (email.Trim ())) {
			email1Valid = RegexUtilities.IsValidEmail(email.Trim());
		} else {
			email1Valid = true;
		}

		email1 = email.Trim ();

		CheckValid ();
	}

	public void Validate2Email(string email)
	{
		if (!string.IsNullOrEmpty (email.Trim ())) {
			email2Valid = RegexUtilities.IsValidEmail(email.Trim());
		} else {
			email2Valid = true;
		}

		email2 = email.Trim ();

		CheckValid ();
	}

	public void Validate3Email(string email)
	{
		if (!string.IsNullOrEmpty (email.Trim ())) {
			email3Valid = RegexUtilities.IsValidEmail(email.Trim());
		} else {
			email3Valid = true;
		}

		email3 = email.Trim ();

		CheckValid ();
	}
}
