using UnityEngine;

// Apps the server offers to install (checkawards); each is put to the player once
public class Offers
{
    public class Offer
    {
        public int id;
        public string text;
        public string dialog;
        public string link;

        public Offer(CustomDataTypes.JSON data)
        {
            id = data.ToInt("id");
            text = data.ToString("text");
            dialog = data.ToString("dialog");
            link = data.ToString("link");
        }
    }

    public static void Apply(CustomDataTypes.JSON[] data)
    {
        foreach (CustomDataTypes.JSON item in data)
        {
            var offer = new Offer(item);
            string key = "Offers." + offer.id + ".asked";
            if (PlayerPrefs.GetInt(key, 0) == 0 && !string.IsNullOrEmpty(offer.link))
            {
                PlayerPrefs.SetInt(key, 1);
                Ask(offer);
                return;
            }
        }
    }

    private static void Ask(Offer offer)
    {
        Window window = Windows.Show(Windows.Type.OffersQuery, new OffersQueryWindowEvent.SpecialOfferInfo() { offer = offer });
        if (window == null) return;

        window.RegisterEvent("OnYes", w => {
            AnalyticsHelper.SendStatistics("offer_install_click", "offer", offer.id.ToString());
            Application.OpenURL(offer.link);
        });
        window.RegisterEvent("OnNo", w => AnalyticsHelper.SendStatistics("offer_install_cancel", "offer", offer.id.ToString()));
    }
}
