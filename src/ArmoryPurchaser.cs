using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store front for the slots sold for real money: registers every slot's store product with the
/// store and reports each purchase, paid or failed, through OnPurchase(product, success, info).
/// </summary>
public class ArmoryPurchaser : IStoreListener
{
	private IStoreController m_Controller;

	public event Action<Product, bool, string> OnPurchase;

	public void InitializePurchasing()
	{
		if (m_Controller != null)
			return;

		ShopSettingsContainer shop = StaticData.Instance.ShopSettingsData.Container;
		IEnumerable<ShopAbstractTemplate>[] lists = { shop.CurrencySlots, shop.ArmorSlots, shop.WeaponSlots, shop.ItemSlots, shop.PackSlots,
			shop.MercenarySlots, shop.SkillSlots, new ShopAbstractTemplate[] { shop.GreenPack, shop.PurplePack, shop.RpgSlot } };
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (ShopAbstractTemplate template in lists.SelectMany(list => list))
		{
			if (template != null && !string.IsNullOrEmpty(template.StoreProductName))
				builder.AddProduct(template.StoreProductName, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Starts a purchase; false when the store is not ready or doesn't sell the product.
	/// </summary>
	public bool BuyProductID(string productId)
	{
		Product product = m_Controller == null ? null : m_Controller.products.WithID(productId);
		if (product == null || !product.availableToPurchase)
		{
			Debug.LogWarning("ArmoryPurchaser> product not available: " + productId);
			return false;
		}
		m_Controller.InitiatePurchase(product);
		return true;
	}

	public bool ConfirmPendingPurchase(Product product)
	{
		if (m_Controller == null)
			return false;
		m_Controller.ConfirmPendingPurchase(product);
		return true;
	}

	/// <summary>
	/// The store's localized price, or an empty string while the store doesn't know the product.
	/// </summary>
	public string GetProductPrice(string productId)
	{
		Product product = m_Controller == null ? null : m_Controller.products.WithID(productId);
		return product == null ? string.Empty : product.metadata.localizedPriceString;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_Controller = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogWarning("ArmoryPurchaser> store initialization failed: " + error);
	}

	/// <summary>
	/// A paid purchase stays pending in the store until the game server has taken its receipt.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (OnPurchase != null)
			OnPurchase(e.purchasedProduct, true, string.Empty);
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if (OnPurchase != null)
			OnPurchase(product, false, reason.ToString());
	}
}
