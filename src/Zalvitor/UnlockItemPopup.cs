/*
 * Shows a popup that offers to unlock an item for cash. The constructor finds the popup under the
 * HUD's Purchase canvas, wires the Close and Cash buttons, caches the text and image elements and
 * hides the popup. Populate must store an item before the Cash button is used, because the click
 * handler reads that stored item. With too little cash, the click opens the purchase-packs popup.
 * Otherwise it deducts the price, unlocks the item and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
    public class UnlockItemPopup
    {
        private GameObject frame;
        private MainLogic mainLogic;
      
        private Text title;
        private GameObject unlocked;
        private GameObject locked;
        private Text description;
        private Text cash;
        private Button coinsButton;
        private Button cashButton;

        private ItemListDefinition data;

        public UnlockItemPopup(MainLogic ml)
        {
            mainLogic = ml;

            frame = GameObject.Find("HUD/Canvas/Purchase/UnlockItemPopup");

            GameObject close = frame.transform.FindChild("Frame/Close").gameObject;
            close.GetComponent<Button>().onClick.AddListener(() => OnClose(close));

            GameObject cashObject = frame.transform.FindChild("Frame/Cash").gameObject;
            cashButton = cashObject.GetComponent<Button>();
            cashButton.GetComponent<Button>().onClick.AddListener(() => OnCashButtonClicked(cashObject));

            this.title = frame.transform.FindChild("Frame/Title/Name").GetComponent<Text>();
            this.locked = frame.transform.FindChild("Frame/ContentArea/Locked").gameObject;
            this.unlocked = frame.transform.FindChild("Frame/ContentArea/Unlocked").gameObject;
            this.description = frame.transform.FindChild("Frame/Description").GetComponent<Text>();
            this.cash = frame.transform.FindChild("Frame/Cash/Price/Description").GetComponent<Text>();

            frame.SetActive(false);
        }

        /// <summary>
        /// A public static method, so an item can be unlocked without the popup. The Day unlock
        /// comes first, then the purchase step, then the item's UI refresh.
        /// </summary>
        public static void UnlockItem(ItemListDefinition data) {
            Day.UnlockItem(data);
            PurchaseItemPopup.PurchaseItem(data, false);
            data.ApplyStateToUI();
        }

        private void OnCashButtonClicked(GameObject button)
        {
            // A player with 40 cash facing a price of 50 gets the packs popup and keeps all 40.
            // Exactly 50 is enough, because the test is strictly less-than.
            if (Game.Instance.Player.Cash < data.UnlockPriceInCash)
            {
                Game.Instance.PopupManager.PurchasePacksPopup.SetVisible(true);
            }
            else
            {
                Game.Instance.Player.AlterCash(-data.UnlockPriceInCash); //Cash
                UnlockItemPopup.UnlockItem(data);
                this.SetVisible(false);
            }
        }

        public void Populate(ItemListDefinition data) {
            // Kept for OnCashButtonClicked, which acts on whatever item was populated last.
            this.data = data;

            title.text = data.Name;
            description.text = data.Description;

            cash.text = (data.UnlockPriceInCash).ToString();

            // The locked and unlocked images both get the same item icon.
            unlocked.GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + data.Image);         
            locked.GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + data.Image);                     
            // The cash button is made active again on every populate.
            cashButton.gameObject.SetActive(true);     
        }

        private void OnClose(GameObject button) {
            SetVisible(false);
        }

        public void SetVisible(bool value) {
            frame.SetActive(value);
        }
    }
}
