/*
 * Collects the player's own name, email and phone, and sends them to the server only when every
 * field passes. Show asks the server which fields are required and marks each optional field
 * valid. Each Validate method stores the trimmed input, recomputes its flag and refreshes the
 * error markers through CheckValid.
 */
using System;
using UnityEngine;


public class VideoCarViewContactsBlock : VideoCarViewBaseBlock
{
	public GameObject nextEnabled;
	public GameObject incorrectUsername;
	public GameObject incorrectEmail;
	public GameObject incorrectPhone;
	Action onContinue;
	Action onCancel;

	public UILabel usernameLabel;
	public UILabel emailLabel;
	public UILabel phoneLabel;

	private bool nameValid;
	private bool emailValid;
	private bool phoneValid;

	private bool requireName;
	private bool requireEmail;
	private bool requirePhone;

	private bool allValid;

	string username = string.Empty;
	string email = string.Empty;
	string phone = string.Empty;


	public void Show(Action onContinue,Action onCancel)
	{
		ShowAnimation();
		gameObject.SetActive(true);

		this.onContinue = onContinue;
		this.onCancel = onCancel;

		requireName = true;
		requireEmail = false;
		requirePhone = false;

		ServerCommon.GetContactsRequiredFields (out requireName , out requireEmail , out requirePhone);


		// An optional field starts valid, so leaving it blank never blocks OnYes.
		nameValid = !requireName;
		emailValid = !requireEmail;
		phoneValid = !requirePhone;

		// The first call hides every error marker, even for required fields that are still empty.
		CheckValid (true);
	}

	public void OnYes()
	{
		// All three fields are validated again from the labels, so allValid and the stored values
		// match the current text.
		ValidateName (usernameLabel.text);
		ValidateEmail (emailLabel.text);
		ValidatePhone (phoneLabel.text);

		if (!allValid)
			return;


		HideAnimation (()=>{
			gameObject.SetActive(false);
		});


		ServerCommon.SendContactMyInfo (new MEPhoneContacts.ContactInfo (username,phone,email));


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
		if (init) {
			incorrectUsername.SetActive (false);
			incorrectEmail.SetActive (false);
			incorrectPhone.SetActive (false);
		} else {
			incorrectUsername.SetActive (!nameValid);
			incorrectEmail.SetActive (!emailValid);
			incorrectPhone.SetActive (!phoneValid);
		}

		if (nameValid && phoneValid && emailValid)
			allValid = true;
		else
			allValid = false;
	}

	public void ValidateName(string name)
	{
		bool empty = string.IsNullOrEmpty (name.Trim ());

		// When the name is optional, both branches end with nameValid true.
		if (!requireName) {
			if (empty)
				nameValid = true;
			else
				nameValid = !empty;
		} else {
			nameValid = !empty;

		}

		username = name.Trim ();

		CheckValid ();
	}
	public void ValidateEmail(string email)
	{
		bool empty = string.IsNullOrEmpty (email.Trim ());

		// An optional email is checked only once something is typed, and blank optional input
		// passes.
		if (requireEmail || !empty) {
			emailValid = !empty && RegexUtilities.IsValidEmail(email.Trim());
		} else {
			emailValid = true;
		}

		this.email = email.Trim ();

		CheckValid ();
	}

	public void ValidatePhone(string number)
	{
		bool empty = string.IsNullOrEmpty (number.Trim ());

		phoneValid = true;
		// The stored phone stays empty unless the number below passes.
		phone = string.Empty;

		if (requirePhone || !empty) {
			long phone_num = 0;
			// Example: "+1 555-0100" becomes "15550100", which parses and round-trips to the same
			// digits, so it passes and the trimmed original is stored.
			string digits = number.Trim ().TrimStart ('+').Replace (" ", string.Empty).Replace ("-", string.Empty);

			if (!empty && long.TryParse (digits, out phone_num) == true) {
				// The parsed number, padded back with leading zeros, must match the digit string
				// exactly, so only plain digits pass. For example, "0123" parses to 123 and pads
				// back to "0123". Digit strings too long for a long fail TryParse and are marked
				// invalid.
				if (phone_num.ToString ().PadLeft (digits.Length, '0') == digits) {
					phone = number.Trim ();
					phoneValid = true;

					CheckValid ();

					return;
				}
			}

			phoneValid = false;
		}
		

		CheckValid ();
	}
}
