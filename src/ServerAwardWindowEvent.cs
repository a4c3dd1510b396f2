/*
 * Displays a server-granted award, passed in as an Item that holds either a cost or a car. The
 * matching container is shown, and every label gets either the formatted amount or the car's full
 * caption. Item.Do applies the award.
 */
using UnityEngine;

public class ServerAwardWindowEvent : WindowEvent {
	/// <summary>
	/// A null award is what makes Do purchase the car by carId instead of adding a cost.
	/// </summary>
	public class Item {
		public Cost award;
		public int carId;

		public Item(Cost award) {
			this.award = award;
			this.carId = 0;
		}

		public Item(int carId) {
			this.award = null;
			this.carId = carId;
		}

		public void Do() {
			if (award != null) {
				UserData.AddAward(award);
			} else {
				Cars.PurchaseCar(carId, true, false);
			}
		}
	}

	public GameObject carContainer;
	public UITexture carLogo;

	public GameObject cashContainer;
	public GameObject goldContainer;
	public UILabel[] labels;
	
	public override void OnInit(object fromObject) {
		carContainer.SetActive(false);

		cashContainer.SetActive(false);
		goldContainer.SetActive(false);

		Item item = fromObject as Item;
		// Anything that isn't an Item leaves all three containers hidden.
		if (item != null) {
			if (item.award != null) {
				// A cost that isn't cash is treated as gold, so only one amount is shown.
				if (item.award.IsCash()) {
					cashContainer.SetActive(true);

					foreach (UILabel label in labels) label.text = Strings.FormatCost(item.award.cashValue);
				} else {
					goldContainer.SetActive(true);

					foreach (UILabel label in labels) label.text = Strings.FormatCost(item.award.goldValue);
				}
			} else {
				carContainer.SetActive(true);

				CarsInfo.Item info = Cars.GetCar(item.carId);

				UITexture.SetTexture(carLogo, info.GetBrandIconTexture());

				foreach (UILabel label in labels) label.text = info.fullCaption;
			}
		}
	}
}
