/*
 * Drives the program from text commands. Boot resets the host, registers the six scene builders,
 * builds the persistent services and loads the first scene, with a frame after the services and
 * after the load. Run splits each command line into words, honouring double quotes, and dispatches
 * on the first word. Input-like commands advance one frame after acting, so their effects can be
 * seen by the next command. Call and Contact reach into the live scene through reflection and
 * SendMessage, and Show prints active texts, panels or one object's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using static Example.Scene;

namespace Example
{
    /// <summary>
    /// The host's part: builds the persistent services object and the scenes, then runs the
    /// commands that stand for the player's taps, button clicks, contacts and animation events.
    /// </summary>
    public static class Commands
    {
        /// <summary>A fresh world with the services object and the named scene, after its first frame.</summary>
        public static void Boot(string scene)
        {
            Host.Reset();
            Panels.Clear();
            // These names are the only ones Boot's argument and the "load" command can pass to
            // Host.LoadScene.
            Host.RegisterScene("Menu", MenuScene.Build);
            Host.RegisterScene("Game", GameScene.Build);
            Host.RegisterScene("Intro", IntroScenes.BuildIntro);
            Host.RegisterScene("FacebookExample", IntroScenes.BuildFacebookExample);
            Host.RegisterScene("MiniGame_FlappyDunk", MiniGameScenes.BuildFlappyDunk);
            Host.RegisterScene("MiniGame_TheDefender", MiniGameScenes.BuildTheDefender);
            BuildServices();
            // One frame runs with only the services before the scene loads, and a second frame
            // runs after it, so Boot returns after the scene's first frame.
            Host.Frame();
            Host.LoadScene(scene);
            Host.Frame();
        }

        /// <summary>
        /// The services that live through scene loads; Support keeps them with DontDestroyOnLoad.
        /// </summary>
        private static void BuildServices()
        {
            GameObject services = Make("Services");
            Add<AudioSource>(services);
            Add<SFXPlayer>(services);
            // The two extra arguments are a field name and the value written into it, the same
            // name/value pairing every Add call in these files uses.
            Add<AdsManager>(services, "unityAdAndroid", "1000000");
            Add<FBManager>(services);
            Add<Support>(services);
            Add<CheckInternet>(services);
            Add<DateTime2>(services);
            GameObject dialog = Panel("MessageDialog", services.transform);
            // The dialog is a child of the services object, so it sits under the same root as the
            // services.
            Add<MessageDialog>(dialog, "text", Text("Message", dialog.transform), "title", Text("Title", dialog.transform), "notifySFX", Clip("notify"));
        }

        /// <summary>
        /// Runs one script line: the first word picks the command and the rest become its arguments
        /// in a. A command with too few arguments fails when it indexes a. An unknown word only
        /// prints a message.
        /// </summary>
        public static void Run(string line)
        {
            List<string> words = Split(line);
            // Blank lines and lines whose first word starts with "#" are comments. This check also
            // covers a quoted first word such as "#note".
            if (words.Count == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            string[] a = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "frames":
                    Host.Frames(int.Parse(a[0]));
                    break;
                case "wait":
                    // Seconds are parsed with the invariant culture, so "0.5" means half a second
                    // whatever the machine's locale.
                    Host.Run(float.Parse(a[0], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Host.Tap();
                    Host.Frame();
                    break;
                case "touch":
                    // Screen x and y come first, then the phase name. Enum.Parse ignores case, so
                    // "began" and "Began" both work.
                    Host.Touch(Number(a[0]), Number(a[1]), Enum.Parse<TouchPhase>(a[2], true));
                    Host.Frame();
                    break;
                case "call":
                    Call(a[0], a[1], a.Skip(2).ToArray());
                    break;
                case "trigger":
                    Contact(a[0], a[1], "OnTriggerEnter2D");
                    break;
                case "exit":
                    Contact(a[0], a[1], "OnTriggerExit2D");
                    break;
                case "collide":
                    Contact(a[0], a[1], "OnCollisionEnter2D");
                    break;
                case "pref":
                    // A whole number is stored with SetInt and anything else with SetString. For
                    // example, "3" becomes an int and "3.5" becomes a string, so a script cannot
                    // set a float pref.
                    if (int.TryParse(a[1], out int value))
                    {
                        PlayerPrefs.SetInt(a[0], value);
                    }
                    else
                    {
                        PlayerPrefs.SetString(a[0], a[1]);
                    }
                    break;
                case "load":
                    Host.LoadScene(a[0]);
                    Host.Frame();
                    break;
                case "gui":
                    Host.ClickGui(string.Join(" ", a));
                    Host.Frame();
                    break;
                case "app":
                    // Only the word "pause" pauses; any other argument resumes.
                    Host.Pause(a[0] == "pause");
                    break;
                case "show":
                    Console.Write(a.Length > 0 ? Show(a[0]) : Show());
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }

        /// <summary>Each active text with its object's name, then the active panels.</summary>
        public static string Show()
        {
            // Collects every TextMeshProUGUI on active objects, including several on one object,
            // each as "name: text".
            var lines = Host.Objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<TextMeshProUGUI>())
                .Select(t => t.gameObject.name + ": " + t.text).ToList();
            // The panel list skips destroyed (null) entries and inactive ones, so it names only
            // panels on screen.
            lines.Add("panels: " + string.Join(", ", Panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)));
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        /// <summary>One object: active or not, its position, sprite, animator trigger and particles.</summary>
        public static string Show(string name)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                return "No " + name + " in the scene." + Environment.NewLine;
            }
            var parts = new List<string> { go.activeInHierarchy ? "active" : "inactive", "position " + go.transform.position };
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                parts.Add("sprite " + (sr.sprite == null ? "none" : sr.sprite.name) + (sr.enabled ? " shown" : " hidden"));
            }
            Animator animator = go.GetComponent<Animator>();
            // The trigger part appears only when the animator has a last trigger.
            if (animator != null && animator.lastTrigger != null)
            {
                parts.Add("trigger " + animator.lastTrigger);
            }
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                parts.Add("particles " + (particles.isPlaying ? "playing" : "stopped"));
            }
            return name + ": " + string.Join(", ", parts) + Environment.NewLine;
        }

        /// <summary>A button click or an animation event: the method on the first component of that type.</summary>
        public static object Call(string typeName, string methodName, params string[] args)
        {
            Component target = Get(typeName);
            if (target == null)
            {
                Console.WriteLine("No " + typeName + " in the scene.");
                return null;
            }
            // The first instance method with that name and that parameter count is taken, public
            // or not. Overloads with equal counts are not told apart.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Console.WriteLine("No " + typeName + "." + methodName + " with " + args.Length + " arguments.");
                return null;
            }
            // Each text argument is converted to its parameter's type by Parse. A bad value throws
            // here, outside the try below.
            object[] values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
            object result = null;
            try
            {
                // An exception inside the invoked method is printed and recorded in Host.Errors,
                // then result stays null and the run goes on.
                result = method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
                Host.Errors.Add(e.InnerException.ToString());
            }
            // Coroutine methods return an IEnumerator, which is not printed. Void methods print
            // nothing either.
            if (method.ReturnType != typeof(void) && !(result is IEnumerator))
            {
                Console.WriteLine(typeName + "." + methodName + " -> " + result);
            }
            return result;
        }

        /// <summary>A contact between two named objects, sent to both, each with the other's collider.</summary>
        public static void Contact(string first, string second, string message)
        {
            GameObject a = Find(first);
            GameObject b = Find(second);
            // Both objects must exist and be active, or neither one gets the message.
            if (a == null || b == null || !a.activeInHierarchy || !b.activeInHierarchy)
            {
                Console.WriteLine("No contact: " + first + " or " + second + " is not in the scene or not active.");
                return;
            }
            // The message goes both ways, so each side's scripts react, as in a real two-body
            // contact.
            Send(a, b, message);
            Send(b, a, message);
        }

        private static void Send(GameObject to, GameObject other, string message)
        {
            // Collision messages carry a Collision2D made from the other object. Trigger messages
            // carry the other's Collider2D and are skipped when it has none.
            if (message == "OnCollisionEnter2D")
            {
                to.SendMessage(message, new Collision2D(other));
            }
            else if (other.GetComponent<Collider2D>() != null)
            {
                to.SendMessage(message, other.GetComponent<Collider2D>());
            }
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(List<int>))
            {
                // A list argument is written with commas and no spaces, for example "1,2,3" gives
                // [1, 2, 3].
                return text.Split(',').Select(int.Parse).ToList();
            }
            if (type == typeof(float))
            {
                return Number(text);
            }
            // Other types, such as int, bool or string, go through Convert.ChangeType with the
            // invariant culture.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Splits on spaces outside double quotes. Runs of spaces give no empty words. For example,
        /// gui "Play  Now" gives ["gui", "Play  Now"].
        /// </summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            bool quoted = false;
            string current = null;
            foreach (char ch in line.Trim())
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    // Opening a quote starts a word even before any character, so "" yields an
                    // empty word instead of nothing.
                    current = current ?? string.Empty;
                }
                else if (ch == ' ' && !quoted)
                {
                    if (current != null)
                    {
                        words.Add(current);
                    }
                    current = null;
                }
                else
                {
                    // Spaces inside quotes are kept, and an unclosed quote swallows the rest of
                    // the line into one word.
                    current = (current ?? string.Empty) + ch;
                }
            }
            // The last word has no trailing space to end it, so it is added here.
            if (current != null)
            {
                words.Add(current);
            }
            return words;
        }
    }
}
