/*
 * Stores the skin store's tabs, products and ad-reward settings as an asset and groups products by
 * tab. Init visits each product once, appends it to the list of the tab its TabId points to,
 * initializes it, and then caches all SkinTab values. SkinStoreProductContainer pairs a product
 * with its skin data to answer unlock state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Obneren.ScrewPuzzle
{
    [CreateAssetMenu(fileName = "Skin Store Database", menuName = "Content/Data/Skin Store Database")]
    public class SkinStoreDatabase : ScriptableObject
    {                
        [SerializeField] TabData[] tabs;

        [SerializeField] SkinStoreProductData[] products;

        [SerializeField] int coinsForAdsAmount;
        [SerializeField] CurrencyType currencyForAds;

        public SkinTab[] TabTypes;

        public TabData[] Tabs => tabs;

        public int CoinsForAds => coinsForAdsAmount;
        public CurrencyType CurrencyForAds => currencyForAds;

        /// <summary>
        /// Tabs with no products get no key, and each list keeps the order of the products array.
        /// </summary>
        public Dictionary<TabData, List<SkinStoreProductData>> Init()
        {
            Dictionary<TabData, List<SkinStoreProductData>> tabContentDictionary = new Dictionary<TabData, List<SkinStoreProductData>>();
            
            for(int i = 0; i < products.Length; i++)
            {
                SkinStoreProductData skinStoreProduct = products[i];

                // TabId is used as an index into tabs, so it must be between 0 and tabs.Length - 1
                // or this throws.
                TabData tabData = tabs[skinStoreProduct.TabId];

                if (tabContentDictionary.ContainsKey(tabData))
                {
                    tabContentDictionary[tabData].Add(skinStoreProduct);
                }
                else
                {
                    tabContentDictionary.Add(tabData, new List<SkinStoreProductData>
                    {
                        skinStoreProduct
                    });
                }

                skinStoreProduct.Init();                
            }
            
            TabTypes = (SkinTab[])Enum.GetValues(typeof(SkinTab));
            
            return tabContentDictionary;
        }
    }

    public class SkinStoreProductContainer
    {
        public SkinStoreProductData ProductData { get; private set; }
        public ISkinData SkinData { get; private set; }
        /// <summary>
        /// Dummy products always read as locked, whatever their skin data says.
        /// </summary>
        public bool IsUnlocked => !ProductData.IsDummy && SkinData.IsUnlocked;

        public SkinStoreProductContainer(SkinStoreProductData data, ISkinData skinData)
        {
            ProductData = data;
            SkinData = skinData;
        }
    }
}
