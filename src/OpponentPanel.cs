using UnityEngine;

public class OpponentPanel : MonoBehaviourExt
{
    public static Car lastCar;

    public GameObject content;
    public UITexture avatar;
    public UILabel username;
    public UILabel car;
    public float hideDistance = 100f;

    public void Show(Car car, ServerCommon.PlayerInfo info)
    {
        lastCar = car;

        UITexture.SetTexture(avatar, info.avatar);
        username.text = info.username;
        var carInfo = Cars.GetCar(info.carId);
        this.car.text = carInfo != null ? carInfo.fullCaption : string.Empty;

        content.SetActive(true);
    }

    public void Hide()
    {
        lastCar = null;
        content.SetActive(false);
    }

    public void Update()
    {
        if (lastCar == null)
        {
            if (content.activeSelf) Hide();
            return;
        }

        var player = PlayerCar.GetCar();
        var passed = player != null && player.transform.position.z - lastCar.transform.position.z > hideDistance;
        if (lastCar.gameObject.activeInHierarchy == false || passed)
        {
            Hide();
        }
    }
}
