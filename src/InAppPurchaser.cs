using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Used both for records queued for upload and for parsing reward replies. Only jewel and message
/// are read from replies.
/// </summary>
public class GemData
{
    public long jewel = 0;
    public string message = string.Empty;
    public string uid = string.Empty;
    public string email = string.Empty;
    public string receipt = string.Empty;
    public DateTime date = DateTime.Now;
}

/// <summary>
/// Only TransactionID is read from this. Missing fields keep their empty defaults.
/// </summary>
public class ReceiptData
{
    public string Store = string.Empty;
    public string TransactionID = string.Empty;
    public string Payload = string.Empty;
}

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so every instance shares one store connection. IsInitialized requires both
    /// to be set.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider extensionProvider;
    /// <summary>
    /// The same id is registered for both App Store and Google Play.
    /// </summary>
    public const string productId1 = "growphone_50.000";
    public const int gem_count_ = 50000;

    public static bool IsReady { get; private set; }

    // Use this for initialization
    void Start()
    {
        InitializePurchasing();
    }

    bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return storeController != null && extensionProvider != null;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        // A consumable can be bought repeatedly, and each purchase arrives in ProcessPurchase.
        builder.AddProduct(productId1, ProductType.Consumable, new IDs
		{
			{ productId1, AppleAppStore.Name},
            { productId1, GooglePlay.Name},
		});

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// If the store is not initialized, the product is unknown or unavailable, or an exception is
    /// thrown, nothing happens and nothing is reported.
    /// </summary>
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try
        {
            if (IsInitialized())
            {
                Product product = storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    storeController.InitiatePurchase(product);
                }
                else
                {

                }
            }
            // Otherwise ...
            else
            {
            }
        }
        catch (Exception)
        {
        }
    }

    //Restore Purchase를 할 수 있 도록 하는 명령어
    public void RestorePurchase()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... stop restoring. Consider either waiting longer, or retrying initialization.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases

            // Fetch the Apple store-specific subsystem.
            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
            });
        }
        // Otherwise ...
        else
        {
            // ... we are not running on an Apple device. No work is necessary to restore purchases.
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        extensionProvider = ep;

        
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        ReceiptData curr_receipt = JsonUtility.FromJson<ReceiptData>(args.purchasedProduct.receipt);

        // If the receipt parses to null, "buy" is sent in its place.
        string reward_receipt = "buy";
        if(curr_receipt != null) {
            reward_receipt = curr_receipt.TransactionID;
        }
        int buy_item = 0;
        // Only productId1 grants gems. Any other id grants nothing, shows no popup and still
        // returns Complete.
        switch (args.purchasedProduct.definition.id)
        {
            case productId1:
                {
                    
                    // The server upload is queued before the local gem add and save. Complete is
                    // returned without waiting for that upload.
                    buy_item = gem_count_;
                        //서버에다 기록
                        UpdateChangeGem(buy_item, reward_receipt);
                    //실제 구매한 아이템 주고
                  
                    MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem += buy_item;
                    MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(true, false);
                }
                break;
        }

        // buy_item stays 0 for unknown ids, which skips the popup.
        if(buy_item > 0)
        {
            // Clears the Yes handler set by OnClickBuyItemButton, so the one-button OK popup
            // cannot start another purchase.
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            Singleton<CommonValue>.Instance.ClearString();
            // "#,#" groups thousands, so 50000 is shown as "50,000".
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("inapp_buyitem_finish_msg"), buy_item.ToString("#,#"));

            string text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("inapp_buyitem_finish_title");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(text, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), Popup_Button_Type.Button_One, "popup_ok" , string.Empty, string.Empty);
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
    }

    /// <summary>
    /// Shows a yes/no confirmation. The choice comes back through ad_onclicked_ into
    /// OnBuyInAppItem.
    /// </summary>
    public void OnClickBuyItemButton() {
        if(IsInitialized() == false) {
            return;
        }

        Product product = storeController.products.WithID(productId1);
        if(product == null) {
            return;
        }
        MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = OnBuyInAppItem;
        string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("inapp_buyitem_title");
        string msg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("inapp_buyitem_msg");
        Singleton<CommonValue>.Instance.ClearString();
        // Format arguments: {0} is the gem count and {1} is the store's localized price.
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(msg, gem_count_.ToString("#,#"),
            product.metadata.localizedPriceString);
        MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), Popup_Button_Type.Button_Two_Yes_Blue, "popup_yes", "popup_no", string.Empty);
    }

    public void OnBuyInAppItem(bool buy) {
        if(buy == false) {
            return;
        }
        BuyProductID(productId1);
    }

    /// <summary>
    /// When signed out, nothing is queued. Otherwise one record is appended, and the upload
    /// coroutine starts only if none is running. date is not sent.
    /// </summary>
    public void UpdateChangeGem (long current_gem_count, string receipt = null) {
        if(MonoSingleton<GPGSMgr>.Instance.IsLogin == false) {
            return;
        }

        string uid = MonoSingleton<GPGSMgr>.Instance.GetIDGPGS();
        string email = MonoSingleton<GPGSMgr>.Instance.GetEMailGPGS();
        GemData gem_data = new GemData {
            jewel = current_gem_count, uid = uid, email = email, receipt = receipt, date = DateTime.MinValue
        };

        gem_info_list_.Add(gem_data);

        if (www_corutine_ == null) {
            www_corutine_ = StartCoroutine(UpdateGemCount());
        }
    }

    Coroutine www_corutine_;
    public List<GemData> gem_info_list_ = new List<GemData>();
    
    /// <summary>
    /// Works through the queue from the head. An entry is removed only when the request has no
    /// error. A failing entry is retried after the one-second wait and holds back every entry
    /// behind it.
    /// </summary>
    IEnumerator UpdateGemCount () {
        while (gem_info_list_.Count > 0) {
            WWWForm form = new WWWForm();
            // When a receipt is present, it is sent in the uid field instead of the player id.
            if(string.IsNullOrEmpty(gem_info_list_[0].receipt)) {
                form.AddField ("uid", gem_info_list_[0].uid);
            } else {
                form.AddField ("uid", gem_info_list_[0].receipt);
            }
            
            // The long amount is cast to int, so values above int.MaxValue do not survive.
            form.AddField ("jewel", (int)gem_info_list_[0].jewel);
            form.AddField ("email", gem_info_list_[0].email);

            WWW www = new WWW("http://api.game-server.example/api/proc.asp", form);
            yield return www;

            if(string.IsNullOrEmpty(www.error)) {
                gem_info_list_.RemoveAt (0);
            }

            yield return new WaitForSeconds (1.0f);
        }

        // Cleared so that the next UpdateChangeGem starts a fresh coroutine.
        www_corutine_ = null;
    }

    Coroutine gemreward_corutine_;
    long reward_jem_;
    /// <summary>
    /// Any check already running is stopped and restarted from the beginning.
    /// </summary>
    public void CheckRewardGem () {
        if(gemreward_corutine_ != null) {
            StopCoroutine(gemreward_corutine_);
            gemreward_corutine_ = null;
        }

        gemreward_corutine_ = StartCoroutine ("GetRewardGemCount");
    }

    /// <summary>
    /// Rewards are keyed by account email, so a user without an email never checks. The flow first
    /// queries the pending amount, then asks the server to delete it, and grants only after that.
    /// An error, an empty reply, a message other than "sucess" or an amount of zero or less ends
    /// the coroutine with nothing granted.
    /// </summary>
    IEnumerator GetRewardGemCount () {
        string email = MonoSingleton<GPGSMgr>.Instance.GetEMailGPGS();
        if(string.IsNullOrEmpty (email)) {
            gemreward_corutine_ = null;
            yield break;
        }

        bool check_reward_gem = true;
        bool delete_reward_gem = false;

        // If check is true, query; if delete is true, delete; if both are false, exit. After a
        // grant both are false, so the next pass exits.
        while (true) {
            WWWForm form = new WWWForm();
            WWW www = null;

            form.AddField ("uid", email);

            if (check_reward_gem == true) {
                www = new WWW("http://api.game-server.example/api/jewel.asp", form);
            } else if (delete_reward_gem == true) {
                www = new WWW("http://api.game-server.example/api/jewel_del.asp", form);
            } else {
                gemreward_corutine_ = null;
                yield break;
            }

            yield return www;
            
            if(check_reward_gem == true) {
                if (string.IsNullOrEmpty(www.error)) {
                    if(string.IsNullOrEmpty (www.text)) {
                        gemreward_corutine_ = null;
                        yield break;
                    }

                    GemData gem = JsonUtility.FromJson<GemData>(www.text);
                    if(gem == null) {
                        gemreward_corutine_ = null;
                        yield break;
                    } else if(gem.message != "sucess") {
                        gemreward_corutine_ = null;
                        yield break;
                    } else if(gem.jewel <= 0) {
                        gemreward_corutine_ = null;
                        yield break;
                    }
                    
                    // The amount is held here across the delete request.
                    reward_jem_ = gem.jewel;
                    delete_reward_gem = true;
                    check_reward_gem = false;
                } else {
                    gemreward_corutine_ = null;
                    yield break;
                }
            } else if(delete_reward_gem == true) {
                if(string.IsNullOrEmpty (www.error)) {
                    GemData gem = JsonUtility.FromJson<GemData>(www.text);
                    if(gem == null) {
                        gemreward_corutine_ = null;
                        yield break;
                    } else if(gem.message != "sucess") {
                        gemreward_corutine_ = null;
                        yield break;
                    }

                    // Granted only after the delete is confirmed. If the delete fails, nothing is
                    // granted and the reward remains on the server for the next check.
                    UpdateChangeGem(reward_jem_, "RESTORE");

                    //보상해주면서 저장하고 최신로그에 남김
					MonoSingleton<Event_Manager>.Instance.RewardGem(RewardGem.restore, reward_jem_);
                    reward_jem_ = 0;

					check_reward_gem = false;
					delete_reward_gem = false;
				} else {
					gemreward_corutine_ = null;
                    yield break;
                }
            } else {
                gemreward_corutine_ = null;
                yield break;
            }

            form = null;
            www = null;
        }
    }
}
