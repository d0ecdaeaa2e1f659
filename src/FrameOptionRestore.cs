/*
 * Purchase-restore window. Init builds its prefab under the wrapper at a scale of 0.004 with z -1
 * and wires the restore and close buttons. The restore button starts a restore through the IAP
 * store strategy and shows a notice that tells the player to restart if the purchase does not
 * appear. It then closes at once, without waiting for the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameOptionRestore : TweenUIFrame
{
    private Button btnClose;
    private Button btnRestore;
    
	public FrameOptionRestore()
    {
	}

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
        var go = (GameObject)Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelOptionRestore"));
        go.name = "PanelOptionRestore";
        go.transform.SetParent(wrapper.transform);
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = new Vector3((float) 0.004, (float) 0.004, -1);

        base.Init(name, parent, go);

        this.btnRestore = go.transform.Find("Anchor/ButtonAction").GetComponent<Button>();
        this.btnRestore.onClick.AddListener(() => { this.onActionClick(btnRestore.gameObject); });

        this.btnClose = go.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        this.btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });
    }

    private void onActionClick(GameObject go)
    {
        SydeTia.IAPStore.Strategy.RestoreTransactions();
        Helper.ShowText("Attempting to restore purchases, if purchase doesn't show, restart this application and try again.");
        // Closes right after starting the restore, so the finished and failed handlers below show
        // their notices without this window in view.
        TweenToClose();
    }

    /// <summary>
    /// Same path as the failure handler; only the notice text differs.
    /// </summary>
    private void RestoreTransactionsFinished()
    {
        Helper.ShowText("Transaction restore completed successfully.");
        TweenToClose();
    }

    private void RestoreTransactionsFailed(string error)
    {
        Helper.ShowText("Transaction restore could not be completed.");
        TweenToClose();
    }

    private void onCloseClick(GameObject go)
    {
        TweenToClose();
    }

    public override void Destroy()
    {
        base.Destroy();
    }
}
