// Stand-in for RoR2BepInExPack's asset-path classes: each value is the asset's path, so an asset
// loaded by path or through these names is the same object.
namespace RoR2BepInExPack.GameAssetPathsBetter {
    public static class RoR2_Base_Common {
        public const string matEnergyShield_mat = "RoR2/Base/Common/matEnergyShield.mat";
    }
    public static class RoR2_Base_Common_ColorRamps {
        public const string texRampMageFire_png = "RoR2/Base/Common/ColorRamps/texRampMageFire.png";
    }
    public static class RoR2_Base_LaserTurbine {
        public const string LaserTurbineBombExplosion_prefab = "RoR2/Base/LaserTurbine/LaserTurbineBombExplosion.prefab";
    }
    public static class RoR2_DLC2_Chef {
        public const string texChefOilDecalRamp_png = "RoR2/DLC2/Chef/texChefOilDecalRamp.png";
    }
    public static class RoR2_Base_Grandparent {
        public const string bdOverheat_asset = "RoR2/Base/Grandparent/bdOverheat.asset";
    }
    public static class RoR2_Base_Infusion {
        public const string PickupInfusion_prefab = "RoR2/Base/Infusion/PickupInfusion.prefab";
    }
}

namespace RoR2BepInExPack.GameAssetPaths.Version_1_39_0 {
    public static class RoR2_Base_Common {
        public const string Tier1Def_asset = "RoR2/Base/Common/Tier1Def.asset";
    }
    public static class RoR2_Base_Common_MiscIcons {
        public const string texMysteryIcon_png = "RoR2/Base/Common/MiscIcons/texMysteryIcon.png";
    }
    public static class RoR2_Base_Mystery {
        public const string PickupMystery_prefab = "RoR2/Base/Mystery/PickupMystery.prefab";
    }
}
