/*
 * Plugin entry point: Awake sets up logging, networking and all content in a fixed order, then
 * hands the content to the game and installs the shared hooks.
 */
using BepInEx;
using BepInEx.Configuration;
using R2API.Networking;
using RoR2;


namespace LanteVik {
    [BepInDependency("com.bepis.r2api.items")]
    [BepInDependency("com.bepis.r2api.language")]
    [BepInDependency("com.bepis.r2api.networking")]
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]

    public class LanteVik : BaseUnityPlugin {

        public const string PluginGUID = "milalor.LanteVik";
        public const string PluginAuthor = "milalor";
        public const string PluginName = "LanteVik";
        public const string PluginVersion = "1.1.6";

        public static ConfigFile config;

        public void Awake() {
            // Log.Init comes first so the logging helpers work for everything after it.
            Log.Init(Logger);
            config = Config;

            // Registers the SyncRedOverlay message type with the networking API before any item
            // code runs.
            RegisterNetMessages();

            Buffs.Init();
            Assets.Init();
            Options.Init();

            Items.BloodVial.Init();
            Items.FreeSpinTicket.Init();
            Items.SelfDestructDevice.Init();
            Items.Snowboard.Init();

            new ContentPacks().Init();
            // Hook setup comes after the item Init calls because AddHooks only subscribes
            // delegates that already have handlers; handlers attached to an empty delegate after
            // this line are ignored.
            Hooks.AddHooks();

            RoR2Application.onLoadFinished += OnLoadFinished;
        }

        private void OnLoadFinished() {
            Options.OnLoadFinished();
        }

        private void RegisterNetMessages() {
            NetworkingAPI.RegisterMessageType<Items.Components.SDDComponent.SyncRedOverlay>();
        }
    }
}
