// Stands in for the native mail composer (ME.MailService): a mail opens as a mailto: link, which the engine records.
using System;
using UnityEngine;

namespace ME
{
    public static class MailService
    {
        public static void SendMail(string to, string subject, string body)
        {
            Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(body ?? string.Empty));
        }

        public static void SendSupport()
        {
        }

        public static void SendRate(int stars)
        {
        }
    }
}
