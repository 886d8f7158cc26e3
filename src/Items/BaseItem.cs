/*
 * Builds and registers one game item from static fields that each subclass fills in. Static fields
 * of a generic class exist once per closed type, so BaseItem<BloodVial> and any other BaseItem<X>
 * each keep their own copies. A subclass sets the fields and then calls Init, which runs
 * CreateItem. CreateItem builds an ItemDef, adds the language tokens through LanguageAPI and hands
 * the item to ItemAPI.
 */
using RiskOfOptions.OptionConfigs;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using System;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2BepInExPack;
using GameAssetPaths = RoR2BepInExPack.GameAssetPaths;

namespace LanteVik.Items
{
    /// <summary>
    /// The self-referencing constraint has each subclass close the generic over itself, so it gets
    /// its own set of the statics below.
    /// </summary>
    public abstract class BaseItem<T> where T : BaseItem<T>
    {

        /// <summary>
        /// Any field a subclass leaves unset keeps these defaults; prefix is the stem of all four
        /// token keys built in CreateItem.
        /// </summary>
        protected static string prefix = "DEFAULT_DEFAULT";
        protected static string name = "DEFAULT NAME";
        protected static string desc = "DEFAULT DESC";
        protected static string pickup = "DEFAULT PICKUP";
        protected static string lore = "<style=cMono>///EMPTY TRANSMISSION///</style>";
        protected static bool canRemove = true;
        protected static bool hidden = false;

        /// <summary>
        /// These are delegates rather than assets, so nothing loads until CreateItem invokes them.
        /// If a delegate is unset or returns null, CreateItem loads the tier-1 def, the mystery
        /// icon or the mystery pickup model instead.
        /// </summary>
        protected static Func<ItemTierDef> itemTierDef;
        protected static Func<Sprite> pickupIconSprite;
        protected static Func<GameObject> pickupModelPrefab;

        /// <summary>
        /// These run in the type initializer and block on WaitForCompletion, so the first access to
        /// each closed BaseItem&lt;T&gt; waits until these three assets are loaded.
        /// </summary>
        private static ItemTierDef defaultTier = Addressables.LoadAssetAsync<ItemTierDef>(GameAssetPaths.Version_1_39_0.RoR2_Base_Common.Tier1Def_asset).WaitForCompletion();
        private static Sprite defaultSprite = Addressables.LoadAssetAsync<Sprite>(GameAssetPaths.Version_1_39_0.RoR2_Base_Common_MiscIcons.texMysteryIcon_png).WaitForCompletion();
        private static GameObject defaultPickupPrefab = Addressables.LoadAssetAsync<GameObject>(GameAssetPaths.Version_1_39_0.RoR2_Base_Mystery.PickupMystery_prefab).WaitForCompletion();

        protected static Func<ItemDisplayRuleDict> itemDisplayRuleDict;

        /// <summary>
        /// CreateItem sets this, and subclass hooks read it later, as BloodVial reads
        /// itemDef.itemIndex when damage is processed.
        /// </summary>
        protected static ItemDef itemDef;

        protected static ItemTag[] tags; 


        /// <summary>
        /// Reads the static fields, so a subclass must set them all before calling this. Tokens
        /// derive from prefix: "LANTEVIK_BLOODVIAL" gives "LANTEVIK_BLOODVIAL_NAME".
        /// </summary>
        protected static void CreateItem()
        {
            itemDef = ScriptableObject.CreateInstance<ItemDef>();

            // The internal name and the name token are the same string.
            itemDef.name = prefix + "_NAME";
            itemDef.nameToken = prefix + "_NAME";
            itemDef.pickupToken = prefix + "_PICKUP";
            itemDef.descriptionToken = prefix + "_DESC";
            itemDef.loreToken = prefix + "_LORE";

            itemDef.tags = tags;
            itemDef._itemTierDef = itemTierDef?.Invoke() ?? Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier1Def.asset").WaitForCompletion();
            itemDef.pickupIconSprite = pickupIconSprite?.Invoke() ?? Addressables.LoadAssetAsync<Sprite>("RoR2/Base/Common/MiscIcons/texMysteryIcon.png").WaitForCompletion();
            itemDef.pickupModelPrefab = pickupModelPrefab?.Invoke() ?? Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mystery/PickupMystery.prefab").WaitForCompletion();


            // These keys must match the tokens set on itemDef above, or the item shows unresolved
            // tokens.
            LanguageAPI.Add(prefix + "_NAME", name);
            LanguageAPI.Add(prefix + "_DESC", desc);
            LanguageAPI.Add(prefix + "_PICKUP", pickup);
            LanguageAPI.Add(prefix + "_LORE", lore);


            itemDef.canRemove = canRemove;
            itemDef.hidden = hidden;


            // Without a display-rule delegate, the item gets a dictionary constructed from null
            // rules.
            ItemDisplayRuleDict itemDisplayRuleDict = BaseItem<T>.itemDisplayRuleDict?.Invoke() ?? new ItemDisplayRuleDict(null);

            var item = new CustomItem(itemDef, itemDisplayRuleDict);
            ItemAPI.Add(item);
        }


        /// <summary>
        /// Subclasses declare their own Init, which hides this one. They must fill the fields and
        /// then call BaseItem&lt;T&gt;.Init themselves, as BloodVial does.
        /// </summary>
        public static void Init()
        {
            CreateItem();
        }
    }
}
