// The example's command language: frames, tap, key escape, click, dialog, mouse, seed, show, where.
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using FantomLib;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Commands
    {
        /// <summary>Registers the scene as build index 0 and loads it, as the engine does at launch.</summary>
        public static void Boot()
        {
            Engine.AddScene("Game", GameScene.Build);
            Engine.LoadFirstScene(0);
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Execute(string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            switch (words[0])
            {
                case "frames":
                    Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "tap":
                    Input.QueueTouch(new Vector2(Screen.width / 2f, Screen.height / 2f));
                    Frames(1);
                    break;
                case "key" when words.Length > 1 && words[1] == "escape":
                    Input.QueueKeyUp(KeyCode.Escape);
                    Frames(1);
                    break;
                case "click" when words.Length > 1:
                    bool indexed = words.Length > 2 && int.TryParse(words[words.Length - 1], out _);
                    Click(string.Join(" ", words.Skip(1).Take(words.Length - (indexed ? 2 : 1))), indexed ? int.Parse(words[words.Length - 1]) : 0);
                    break;
                case "dialog" when words.Length > 1 && (words[1] == "yes" || words[1] == "no"):
                    var dialog = YesNoDialogController.Open;
                    if (dialog == null)
                    {
                        Engine.Print("dialog: none is open");
                        break;
                    }
                    Input.QueueAction(() => dialog.Answer(words[1] == "yes"));
                    Frames(1);
                    break;
                case "mouse" when words.Length > 1:
                    bool? held = words[1] == "move" ? (bool?)null : words[1] == "down";
                    var at = words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : (Vector2)Input.mousePosition;
                    Input.QueueMouse(at, held);
                    Frames(1);
                    break;
                case "seed" when words.Length > 1:
                    UnityEngine.Random.InitState(int.Parse(words[1]));
                    break;
                case "show":
                    Show();
                    break;
                case "where" when words.Length > 1:
                    string name = string.Join(" ", words.Skip(1));
                    var go = Active(name).FirstOrDefault();
                    Engine.Print(go == null ? "where: no active " + name : name + ": " + go.transform.position);
                    break;
                default:
                    Engine.Print("unknown command: " + line);
                    break;
            }
        }

        static System.Collections.Generic.IEnumerable<GameObject> Active(string name) =>
            Engine.SceneObjects().Where(g => g.name == name && g.activeInHierarchy);

        static void Click(string name, int index)
        {
            var go = Active(name).Where(g => g.GetComponent<Button>() != null).Skip(index).FirstOrDefault();
            if (go == null)
            {
                Engine.Print("click: no active button " + name);
                return;
            }
            var button = go.GetComponent<Button>();
            var graphic = go.GetComponent<Graphic>();
            if (!button.interactable || (graphic != null && !graphic.raycastTarget) || !Shown(go))
            {
                Engine.Print("click: " + name + " is not interactable");
                return;
            }
            EventSystem.QueueClick(go, () => button.onClick.Invoke());
            Frames(2);
        }

        static bool Shown(GameObject go)
        {
            var s = go.transform.lossyScale;
            return go.activeInHierarchy && s.x != 0 && s.y != 0;
        }

        static void Show()
        {
            var objects = Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList();
            Engine.Print("mode: " + GameState.Mode);
            Engine.Print("lives: " + objects.Count(g => g.GetComponent<Life>() != null && g.GetComponent<Image>().enabled));
            Engine.Print("screens: " + string.Join(", ", objects.Where(g => g.GetComponent<Canvas>() != null).Select(g => g.name)));
            foreach (var go in objects.Where(Shown))
            {
                string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TextMesh>()?.text;
                if (text != null) Engine.Print(go.name + ": " + text);
            }
        }
    }
}
