// Stands in for the native phone-contacts picker (MEPhoneContacts): the phone book is empty, so a pick is cancelled.
using System;

public static class MEPhoneContacts
{
    public class ContactInfo
    {
        public string name;
        public string phone;
        public string email;

        public ContactInfo(string name, string phone, string email)
        {
            this.name = name;
            this.phone = phone;
            this.email = email;
        }
    }

    public static void PickContact(Action<ContactInfo> onPicked, Action onCancelled)
    {
        onCancelled?.Invoke();
    }
}
