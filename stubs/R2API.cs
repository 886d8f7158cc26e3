// Stand-in for R2API: items and language tokens into the game's content, prefab cloning, the stat
// hook that CharacterBody.RecalculateStats raises, and network messages delivered on this machine,
// which is both server and client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API {
    /// <summary>Display rules only place item models on characters, which the stand-in doesn't draw.</summary>
    public class ItemDisplayRuleDict {
        public ItemDisplayRuleDict(params ItemDisplayRule[] defaultRules) { }
    }

    public class CustomItem {
        public ItemDef ItemDef;
        public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules) => ItemDef = itemDef;
    }

    public static class ItemAPI {
        static readonly List<CustomItem> items = new();

        public static bool Add(CustomItem item) {
            if (items.Count == 0) ContentManager.collectContentPackProviders += add => add(new ItemContent());
            items.Add(item);
            return true;
        }

        class ItemContent : IContentPackProvider {
            public string identifier => "R2API.Items";
            public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args) { yield break; }
            public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args) {
                args.output.itemDefs.Add(items.Select(i => i.ItemDef).ToArray());
                yield break;
            }
            public IEnumerator FinalizeAsync(FinalizeAsyncArgs args) { yield break; }
        }
    }

    public static class LanguageAPI {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class PrefabAPI {
        /// <summary>A deep copy under a new name; the original is left as it was.</summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork) => g.Clone(nameToSet, false);
    }

    public static class RecalculateStatsAPI {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public static event StatHookEventHandler GetStatCoefficients;

        public class StatHookEventArgs {
            public float moveSpeedMultAdd;
        }

        internal static StatHookEventArgs Raise(CharacterBody body) {
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }
}

namespace R2API.Networking {
    public enum NetworkDestination { Clients, Server }

    public static class NetworkingAPI {
        internal static readonly HashSet<Type> messageTypes = new();
        public static void RegisterMessageType<TMessage>() where TMessage : INetMessage, new() => messageTypes.Add(typeof(TMessage));
    }
}

namespace R2API.Networking.Interfaces {
    public interface INetMessage {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
        void OnReceived();
    }

    public static class NetMessageExtensions {
        /// <summary>Goes through the wire format: the receiver is a new instance filled from the bytes.</summary>
        public static void Send(this INetMessage message, NetworkDestination destination) {
            if (!NetworkingAPI.messageTypes.Contains(message.GetType())) throw new InvalidOperationException(message.GetType() + " is not a registered message type");
            var writer = new NetworkWriter();
            message.Serialize(writer);
            var received = (INetMessage)Activator.CreateInstance(message.GetType());
            received.Deserialize(new NetworkReader(writer.ToArray()));
            received.OnReceived();
        }
    }
}
