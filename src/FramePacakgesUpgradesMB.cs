/*
 * Holds Inspector references to the package and upgrade panel's objects, buttons and text fields,
 * for other code to wire up and fill; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class FramePacakgesUpgradesMB : MonoBehaviour
{
    public GameObject founderPackage;
    public GameObject introPackage;
    public GameObject purchaseHistoryFrame;

    public Button Restore;
    public Button Link;
    public Button PurchaseHistoryButton;
    public Button PurchaseHistoryCloseButton;
    public Button introButton;
    public Button dragonPackageButton;
    public Image AlreadyOwned;


    public Text introCost;
    public Text dragonPackageFullPrice;
    public Text dragonPacakgeCost;
    public Text introPackageTime;
    public Text purchaseInfoText;

    public Button CloseButton;
    public Button buyButton;
}
