using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The game's state is static and shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanteVik.Tests {
    /// <summary>Each test class boots the game first, whatever test runs first.</summary>
    public abstract class HostedTest {
        protected HostedTest() => Host.Boot();
    }

    /// <summary>Boots the plug-in once, as the example does, with a fresh config folder.</summary>
    static class Host {
        static Host() {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "lantevik-tests-" + Guid.NewGuid());
            Chainloader.LoadPlugins(typeof(RiskOfOptionsPlugin), typeof(LanteVik));
            RoR2Application.LoadGame();
        }

        public static void Boot() { }

        public static ItemDef Item(string prefix) => ContentManager.itemDefs.Single(d => d.nameToken == prefix + "_NAME");

        /// <summary>A body, its master and model on one object, holding count of the item; started by one time step.</summary>
        public static CharacterBody Body(string itemPrefix = null, int count = 0) {
            var gameObject = new GameObject("Body");
            gameObject.AddComponent<NetworkIdentity>();
            var inventory = gameObject.AddComponent<Inventory>();
            gameObject.AddComponent<CharacterMaster>();
            gameObject.AddComponent<HealthComponent>();
            gameObject.AddComponent<CharacterModel>();
            gameObject.AddComponent<GenericSkill>();
            gameObject.AddComponent<EquipmentSlot>();
            if (itemPrefix != null) inventory.GiveItem(Item(itemPrefix).itemIndex, count);
            var body = gameObject.AddComponent<CharacterBody>();
            Engine.Step(Time.fixedDeltaTime);
            return body;
        }
    }
}
