/*
 * Shows either the success or the failed panel for a finished exam, based on the bool passed as
 * init data.
 */
using UnityEngine;

public class TopsExamCompletedWindowEvent : WindowEvent
{
    public GameObject success;
    public GameObject failed;

    public override void OnInit(object fromObject)
    {
        var isSuccess = (bool)fromObject;
        success.SetActive(isSuccess);
        failed.SetActive(!isSuccess);
    }
}
