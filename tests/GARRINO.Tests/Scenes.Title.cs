using System;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.Title;
using UnityEngine;
using UnityEngine.UI;

namespace GARRINO.Tests
{
    internal static partial class Scenes
    {
        /// <summary>The title scene and the debug screen it opens, as their scene files hold them.</summary>
        internal static class Title
        {
            /// <summary>Title: root with Fader and TitleController, the tagged menu buttons, the sound and privacy buttons.</summary>
            internal static GameObject Build(Sprite on = null, Sprite off = null)
            {
                // root is assigned inside the Engine.Build callback and read after Build returns.
                GameObject root = null;
                Engine.Build(() =>
                {
                    root = Node("Title", null, null, typeof(Fader), typeof(TitleController));
                    // Each button child is named after its tag with the first nine characters
                    // dropped, so Button(root, name) must be given that shortened name.
                    foreach (var tag in new[] { Tag.UI.Title.PlayButton, Tag.UI.Title.LevelUpButton, Tag.UI.Title.MissionButton, Tag.UI.Title.DebugButton })
                        Node(tag.Substring(9), root.transform, tag, typeof(Image), typeof(Button));
                    var sound = Node("SoundButton", root.transform, Tag.UI.Title.SoundButton, typeof(Image), typeof(Button), typeof(SoundButton));
                    // A null on or off argument gets a fresh one-unit sprite, so neither
                    // SoundButton field is left null.
                    Field(sound.GetComponent<SoundButton>(), "_onSprite", on ?? NamedSprite());
                    Field(sound.GetComponent<SoundButton>(), "_offSprite", off ?? NamedSprite());
                    // This button has no tag, so tests can only reach it by the name given here.
                    Node("PrivacyPolicyButton", root.transform, null, typeof(Image), typeof(Button), typeof(PrivacyPolicyButton));
                });
                return root;
            }

            /// <summary>
            /// Transform.Find with a plain name looks only at direct children; a wrong name gives a
            /// NullReferenceException here.
            /// </summary>
            internal static Button Button(GameObject root, string name) { return root.transform.Find(name).GetComponent<Button>(); }

            /// <summary>Debug: DebugController with each serialized Button/Text/Slider/group made as its own child.</summary>
            internal static void RegisterDebug(Action<DebugController> onBuilt)
            {
                Engine.RegisterScene(SceneName.Debug, () =>
                {
                    var c = Node("Debug", null, null, typeof(DebugController)).GetComponent<DebugController>();
                    // DeclaredOnly with NonPublic covers only the non-public fields declared on
                    // DebugController itself; public or inherited fields are left unset.
                    foreach (var f in typeof(DebugController).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        // A GameObject field gets an inactive bare child. Any other field gets a
                        // child carrying a component of the field's type, so every such field must
                        // be a Component type.
                        if (f.FieldType == typeof(GameObject)) { var g = Node(f.Name, c.transform); g.SetActive(false); f.SetValue(c, g); }
                        else f.SetValue(c, Node(f.Name, c.transform, null, f.FieldType).GetComponent(f.FieldType));
                    }
                    // onBuilt runs after every field is set, so it can adjust or read them.
                    onBuilt(c);
                });
            }
        }
    }
}
