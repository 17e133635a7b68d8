/*
 * Wraps Unity IAP for the game's store products. Constructing the class registers six product ids
 * and starts store initialization, with itself as the listener. On success, OnInitialized keeps
 * the controller and extensions, sets a static flag and writes prices into the shop window labels;
 * DiscountEndsInUpdated repeats that price pass. A purchase starts in initiatePurchase, and the
 * store answers through ProcessPurchase or OnPurchaseFailed. ProcessPurchase sends analytics and
 * passes the id to givePurchasedItems, which maps ids to shop window grant methods, while
 * RestorePurchase asks the Apple extension to replay past transactions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using I2.Loc;
using UnityEngine.SceneManagement;
using TMPro;
using VoxelBusters.CoreLibrary;
using VoxelBusters.NativePlugins;
using UMP;

public class IAPManager : IStoreListener
{
    /// <summary>
    /// Set only in OnInitialized and never reset. Methods that use controller or extensions check
    /// it first, because both fields stay null until the store reports success.
    /// </summary>
    public static bool InitializationSucceded = false;

    /// <summary>
    /// The ids are compared ordinally in updatePrice and givePurchasedItems, so they must match the
    /// store entries exactly. Each discount id is a separate store product, but givePurchasedItems
    /// grants the same items for it as for its full-price counterpart.
    /// </summary>
    public const string IAP_20_STARS = "studio.selvobex.almostthere.stars";
    public const string IAP_1_PASS = "studio.selvobex.almostthere.1pass";
    public const string IAP_4_PASSES = "studio.selvobex.almostthere.4passes";
    public const string IAP_UNLIMITED = "studio.selvobex.almostthere.unlimited";
    public const string IAP_4_PASSES_DISCOUNT = "studio.selvobex.almostthere.4passes_disc";
    public const string IAP_UNLIMITED_DISCOUNT = "studio.selvobex.almostthere.unlimited_disc";
    private IStoreController controller; //Purchasing Manager
    private IExtensionProvider extensions;
    /// <summary>
    /// Assigned in the constructor, so the most recently constructed manager is the one that static
    /// callers reach.
    /// </summary>
    public static IAPManager Instance;

    public IAPManager()
    {
        // UnityPurchasing.Initialize is asynchronous, and its result arrives later through
        // OnInitialized or OnInitializeFailed.
        Instance = this;
        //Initilize unity purchasing
        ConfigurationBuilder cbuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add the 20 stars product and the type of product 
        cbuilder.AddProduct(IAP_20_STARS, ProductType.Consumable);
        // Add the pass products and the type of product
        cbuilder.AddProduct(IAP_1_PASS, ProductType.Consumable);
        cbuilder.AddProduct(IAP_4_PASSES, ProductType.Consumable);
        // The unlimited products are NonConsumable, so the store keeps a record of ownership that
        // a restore can return; the consumable products are not restored.
        cbuilder.AddProduct(IAP_UNLIMITED, ProductType.NonConsumable);
        cbuilder.AddProduct(IAP_4_PASSES_DISCOUNT, ProductType.Consumable);
        cbuilder.AddProduct(IAP_UNLIMITED_DISCOUNT, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, cbuilder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        InitializationSucceded = true;
        this.controller = controller;
        this.extensions = extensions;
        // Refreshed right away so the shop labels show the localized store prices as soon as they
        // are known.
        updatePrice();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Failure is only logged. The flag stays false, so a later purchase shows a failure alert
        // and a restore returns early.
        Debug.Log("IAP Initialization Failed. ");
    }

    //
    // Method to update price to all buttons
    //
    public void updatePrice()
    {
        // In the editor the pass is skipped when MenuController.Instance is null. Otherwise
        // ShopWindow.Instance is dereferenced below and must already exist.
        if (!InitializationSucceded || (Application.isEditor && MenuController.Instance == null))
        {
            return;
        }
        foreach (var p in controller.products.all)
        {
            // This returns rather than continues: one product without metadata stops the loop, and
            // products after it keep their old labels.
            if (p == null || p.metadata == null)
            {
                return;
            }
            string m = p.definition.id;
            // Each full-price and discounted pair shares labels. With a discount active, the full
            // price goes to the "before discount" label and the discounted price to the main
            // label. Without one, the main label shows the full price and the discounted product
            // is ignored.
            if (string.Equals(m, IAP_20_STARS, StringComparison.Ordinal))
            {
                // product 20 stars
                ShopWindow.Instance.txtStarPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
            }
            else if (string.Equals(m, IAP_1_PASS, StringComparison.Ordinal))
            {
                // product 1 pass
                ShopWindow.Instance.txtPassPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
            }
            else if (string.Equals(m, IAP_4_PASSES, StringComparison.Ordinal))
            {
                // product 4 passes
                if (DiscountOffer.Instance.hasAnyDiscount())
                {
                    ShopWindow.Instance.rect4PassesDiscountHolder.gameObject.SetActive(true);
                    ShopWindow.Instance.txt4PassesPriceBeforeDiscount.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
                else
                {
                    ShopWindow.Instance.rect4PassesDiscountHolder.gameObject.SetActive(false);
                    ShopWindow.Instance.txt4PassesPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
            }
            else if (string.Equals(m, IAP_4_PASSES_DISCOUNT, StringComparison.Ordinal))
            {
                // product 4 passes discount
                if (DiscountOffer.Instance.hasAnyDiscount())
                {
                    // Both this write and the one to the same label in the 4-pass branch depend on
                    // the same hasAnyDiscount result. So in one pass only one of them fills
                    // txt4PassesPrice, whatever the product order.
                    ShopWindow.Instance.txt4PassesPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
            }
            else if (string.Equals(m, IAP_UNLIMITED, StringComparison.Ordinal))
            {
                // product unlimited
                if (DiscountOffer.Instance.hasAnyDiscount())
                {
                    ShopWindow.Instance.rectUnlimitedDiscountHolder.gameObject.SetActive(true);
                    ShopWindow.Instance.txtUnlimitedPriceBeforeDiscount.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
                else
                {
                    ShopWindow.Instance.rectUnlimitedDiscountHolder.gameObject.SetActive(false);
                    ShopWindow.Instance.txtUnlimitedPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
            }
            else if (string.Equals(m, IAP_UNLIMITED_DISCOUNT, StringComparison.Ordinal))
            {
                if (DiscountOffer.Instance.hasAnyDiscount())
                {
                    // product unlimited discount
                    ShopWindow.Instance.txtUnlimitedPrice.text = string.Format("{0} {1}", p.metadata.localizedPriceString, p.metadata.isoCurrencyCode);
                }
            }
        }
    }

    /// <summary>
    /// Static entry point that re-runs the price pass when the discount state changes. It does
    /// nothing if no manager has been constructed.
    /// </summary>
    public static void DiscountEndsInUpdated()
    {
        if (Instance != null)
            Instance.updatePrice();
    }



    public void initiatePurchase(string productId)
    {
        // In the macOS editor the store is bypassed: items are granted at once, and no analytics
        // or permission prompt run.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            givePurchasedItems(productId);
            return;
        }

        // Permission is requested on every purchase attempt, before the initialization check.
        NotificationController.AskForPermission();
        if (!InitializationSucceded)
        {
            AlertWindow.ShowMsg(LocalizationManager.GetTranslation("IAP Failed Text"), LocalizationManager.GetTranslation("Purchase Failed"), "Okay", null);
        }
        else
        {
            // Shows the modal before handing the id to the store. The outcome comes back through
            // ProcessPurchase or OnPurchaseFailed.
            AllTimeCanvas.Instance.showModalButton(null);
            controller.InitiatePurchase(productId);
        }
    }

    //
    // Callback method from Unity after purchase proccess
    //

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // We call the analytics event for purchase
        try
        {

            // current level of all world
            string levelUnlocked = string.Empty;
            // Analytics sit in a try with an empty catch, so any exception there still lets the
            // grant below run. Example: with three worlds at levels 5, 2 and 0 unlocked, the loop
            // builds "5_2_0".
            for (int j = 1; j <= SceneController.TotalWorldCount(); j++)
            {
                if (j > 1)
                {
                    levelUnlocked += "_";
                }
                levelUnlocked += SceneController.GetLevelUnlockedInWorld(j).ToString();
            }

            // HasMadePurchase is read before givePurchasedItems runs, so it reflects the state
            // before this purchase.
            if (!ShopWindow.HasMadePurchase())
            {
                string st = "PurchaseFirstTime";
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("product_id", e.purchasedProduct.definition.id);
                d.Add("star_count", StoreItems.Instance.getStarCount());
                d.Add("first_opened", SceneController.GetFirstOpenedAtDate());
                d.Add("level_unlocked", levelUnlocked);
                Analytics.CustomEvent(st, d);
                // Google Analytics First Time Purchase
                SA.Analytics.Google.GA_Manager.Client.SendEventHit("Purchase First Time", e.purchasedProduct.definition.id, levelUnlocked, -1, false);
            }

            // Normal Purchase
            string s2 = "Purchase: " + e.purchasedProduct.definition.id;
            Dictionary<string, object> a = new Dictionary<string, object>();
            // Uses the same pre-grant state, so this is true exactly when the first-purchase event
            // above was sent.
            a.Add("first_purchase", !ShopWindow.HasMadePurchase());
            a.Add("star_count", StoreItems.Instance.getStarCount());
            a.Add("first_opened", SceneController.GetFirstOpenedAtDate());
            a.Add("level_unlocked", levelUnlocked);
            Analytics.CustomEvent(s2, a);
            SA.Analytics.Google.GA_Manager.Client.SendEventHit("Purchase", e.purchasedProduct.definition.id, levelUnlocked, -1, false);
            // localizedPrice is a decimal and is cast to float for the transaction hit.
            SA.Analytics.Google.GA_Manager.Client.SendTransactionHit(e.purchasedProduct.definition.id, string.Empty, e.purchasedProduct.metadata.isoCurrencyCode, (float)e.purchasedProduct.metadata.localizedPrice, 0f, 0f);
        }
        catch (Exception)
        {
        }

        // Give the product and show it to user
        givePurchasedItems(e.purchasedProduct.definition.id);
        Debug.Log(string.Format("ProcessPurchase: '{0}'", e.purchasedProduct.definition.id));
        // Complete tells the store the purchase is finished, so it is not delivered again. The
        // items were already granted synchronously above.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The full-price and discount ids of a product share one grant. An id that matches none of the
    /// constants is ignored silently.
    /// </summary>
    public void givePurchasedItems(string productId)
    {
        if (string.Equals(productId, IAP_20_STARS, StringComparison.Ordinal))
        {
            // product 20 stars
            ShopWindow.Instance.IAP20StarsPurchased();
        }
        else if (string.Equals(productId, IAP_1_PASS, StringComparison.Ordinal))
        {
            // product 1 pass
            ShopWindow.Instance.IAP1PassPurchased();
        }
        else if (string.Equals(productId, IAP_4_PASSES, StringComparison.Ordinal) || string.Equals(productId, IAP_4_PASSES_DISCOUNT, StringComparison.Ordinal))
        {
            // product 4 passes
            ShopWindow.Instance.IAP4PassesPurchased();
        }
        else if (string.Equals(productId, IAP_UNLIMITED, StringComparison.Ordinal) || string.Equals(productId, IAP_UNLIMITED_DISCOUNT, StringComparison.Ordinal))
        {
            // product unlimited
            ShopWindow.Instance.IAPUnlimitedPurchased();
        }
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // The user always sees the same generic failure alert, and the failure reason is only
        // logged.
        AlertWindow.ShowMsg(LocalizationManager.GetTranslation("IAP Failed Text"), LocalizationManager.GetTranslation("Purchase Failed"), "Okay", null);
        Debug.Log("Purchase Failed for " + i.definition.id + ". Reason: " + p.ToString());
    }

    //
    // Restore purchases button
    //
    public void RestorePurchase()
    {
        // Before initialization, iOS users get a restore-failed alert while other platforms return
        // silently, because extensions is still null.
        if (!InitializationSucceded)
        {
            // Purchasing has not succeeded yet. Wait for IAP to be initialized
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AlertWindow.ShowMsg(LocalizationManager.GetTranslation("IAP Failed Text"), LocalizationManager.GetTranslation("Restore Failed"), "Okay", null);
            }
            return;
        }

        Debug.Log("Restore Purchase Called");
        // The modal is shown only on iPhone, and the callback hides it under the same check.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AllTimeCanvas.Instance.showModalButton(null);
        }

        // The callback receives one bool for the whole restore. Restored products are granted
        // through ProcessPurchase, not here.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The modal is hidden before the result is checked, so it closes on both success
                // and failure.
                AllTimeCanvas.Instance.hideModalButton();
            }
            if (result)
            {
                // This does not mean anything was restored,
                // merely that the restoration process succeeded.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    AlertWindow.ShowMsg(LocalizationManager.GetTranslation("Restore Success Text"), LocalizationManager.GetTranslation("Restore Success"), "Okay", null);
                }
            }
            else
            {
                // Restore failed
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    AlertWindow.ShowMsg(LocalizationManager.GetTranslation("IAP Failed Text"), LocalizationManager.GetTranslation("Restore Failed"), "Okay", null);
                }
            }
        });
    }
}
