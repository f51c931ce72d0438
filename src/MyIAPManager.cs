/*
 * Registers six consumable credit products with Unity IAP, then waits for the store's callbacks.
 * When initialization succeeds, it keeps the controller and writes each product's localized
 * description and price into the shop's coin buttons. A purchase starts in OnPurchaseClicked,
 * which logs an analytics event and asks the controller to buy. The result comes back either
 * through ProcessPurchase, which pulls the purchase token out of the nested receipt JSON and
 * passes product and token to GameManager.buyCoins, or through OnPurchaseFailed, which only logs
 * analytics. The controller stays null until OnInitialized runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using SimpleJSON;
using System.Text.RegularExpressions;

public class MyIAPManager : IStoreListener
{
    /// ---------------------- CONSTRUCTORS ----------------------
    IStoreController controller;
    IExtensionProvider extensions;
    // IAP Application entry point

    public MyIAPManager()
    {
        // Products are added to this builder, and the builder is passed to Initialize once every
        // product is on it.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each store uses the same id as the product. That id must also match the name of a child
        // under CoinsBuySection, because DrawShopPrices finds each button panel by definition.id.
        builder.AddProduct("credits_fistful", ProductType.Consumable, new IDs{ { "credits_fistful", GooglePlay.Name }, { "credits_fistful", MacAppStore.Name }});
        builder.AddProduct("credits_wallet", ProductType.Consumable, new IDs{ { "credits_wallet", GooglePlay.Name }, { "credits_wallet", MacAppStore.Name }});
        builder.AddProduct("credits_stack", ProductType.Consumable, new IDs{ { "credits_stack", GooglePlay.Name }, { "credits_stack", MacAppStore.Name }});
        builder.AddProduct("credits_briefcase", ProductType.Consumable, new IDs{ { "credits_briefcase", GooglePlay.Name }, { "credits_briefcase", MacAppStore.Name }});
        builder.AddProduct("credits_vault", ProductType.Consumable, new IDs{ { "credits_vault", GooglePlay.Name }, { "credits_vault", MacAppStore.Name }});
        builder.AddProduct("credits_mountain", ProductType.Consumable, new IDs{ { "credits_mountain", GooglePlay.Name }, { "credits_mountain", MacAppStore.Name }});

        // Initialization is asynchronous; the outcome arrives later through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
        
    }

    /// ---------------------- IStoreListener ----------------------

    //On initialised
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Kept for DrawShopPrices and OnPurchaseClicked, which both rely on it.
        this.controller = controller;
        this.extensions = extensions;
        // Prices are filled in as soon as the store is ready; the method is public, so it can also
        // be called again later.
        DrawShopPrices();
    }

    public void DrawShopPrices()
    {
        // Before OnInitialized has run, this returns without touching the UI.
        if(controller != null)
        {
            // A fixed scene path: if any object along it is renamed or missing, Find returns null
            // and the following Find call throws.
            Transform container = GameObject.Find("GameCanvas").transform.Find("ScreenScroller").Find("ShopScreenScroll").Find("ScrollView").Find("Viewport").Find("Content").Find("CoinsBuySection");

            // Output the products metadata
            foreach (Product item in controller.products.all)
            {
                    Util.DebugLog("productid"+item.definition.id);
                    Util.DebugLog(item.metadata.localizedTitle);
                    Util.DebugLog(item.metadata.localizedDescription);
                    Util.DebugLog(item.metadata.localizedPriceString);

                    // Looked up by product id, so every product in controller.products.all needs a
                    // child with exactly that name.
                    Transform itemButtonPanel = container.Find(item.definition.id);

                    // The title label receives the localized description, not the localized title.
                    itemButtonPanel.Find("TitleText").GetComponent<UnityEngine.UI.Text>().text = item.metadata.localizedDescription;

                    itemButtonPanel.Find("PriceText").GetComponent<UnityEngine.UI.Text>().text = item.metadata.localizedPriceString;

            }
        }
    }

    //On init failed
    public void OnInitializeFailed(InitializationFailureReason error)
    {

    }

    /// <summary>
    /// Turns the store receipt into a purchase token and grants the credits through GameManager.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        try
        {
            Debug.Log("ProcessPurchase data:");
            Debug.Log("receipt: " + e.purchasedProduct.receipt);
            // The unified receipt is JSON whose Payload field is itself a JSON string, so the
            // token sits several encodings deep.
            JSONNode receipt = JSON.Parse(e.purchasedProduct.receipt);
            // SimpleJSON's ToString returns the value quoted and escaped, which is why the next
            // steps unescape it and strip the quotes before parsing again.
            string payload = receipt["Payload"].ToString();
            Debug.Log("payload: " + payload);

            payload = Regex.Unescape(payload);
            Debug.Log("UNESCAPED: payload: " + payload);

            payload = payload.Trim('"');
            Debug.Log("TRIMMED: " + payload);

            JSONNode payloadData = JSON.Parse(payload);
            // The json field is encoded as a string again, so it goes through the same
            // quote-trimming before the third parse.
            string jsonDataFromPayload = payloadData["json"].ToString();
            Debug.Log("jsonDataFromPayload: " + jsonDataFromPayload);

            jsonDataFromPayload = jsonDataFromPayload.Trim('"');
            Debug.Log("jsonDataFromPayload post trim: " + jsonDataFromPayload);


            JSONNode jsonData = JSON.Parse(jsonDataFromPayload);
            string purchaseToken = jsonData["purchaseToken"].ToString();

            Debug.Log("purchaseToken: " + purchaseToken);
            // Same quote-stripping as above, so the token reaches buyCoins as bare text.
            purchaseToken = purchaseToken.Trim('"');

            Debug.Log("purchaseToken: " + purchaseToken);

            Debug.Log("transactionID: " + e.purchasedProduct.transactionID);

            GameManager gameMan = GameObject.Find("GameManager").GetComponent<GameManager>();

            // Only this call grants the credits; if anything earlier throws, it is skipped.
            gameMan.buyCoins(e.purchasedProduct, purchaseToken);

        }
        catch (System.Exception)
        {
            // Any exception from the parsing steps or from buyCoins lands here and is only
            // reported as an analytics event.
            Debug.Log("ProcessPurchase exception");
            
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("ProductId", e.purchasedProduct.definition.id);
            // The full receipt is put in the event so the failed parse can be inspected later.
            eventData.Add("Reason", "The product receipt could not be parsed.  Receipt: " + e.purchasedProduct.receipt);
            Analytics.CustomEvent("OnPurchaseFailed", eventData);

        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Store-reported failures are only recorded in analytics; no UI is changed here.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("ProductId", i.definition.id);
        eventData.Add("Reason", p.ToString());
        Analytics.CustomEvent("OnPurchaseFailed", eventData);

    }

    /// <summary>
    /// Logs the click, then starts the purchase; the result arrives later through ProcessPurchase
    /// or OnPurchaseFailed.
    /// </summary>
    public void OnPurchaseClicked(string productId)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("ProductId", productId);
        Analytics.CustomEvent("OnPurchaseClicked", eventData);
        controller.InitiatePurchase(productId);
    }

}//EOF
