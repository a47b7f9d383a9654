/*
 * Runs the real Game1 for the tests. The constructor sets up or clears the save in isolated
 * storage, runs one frame so MonoGame builds its platform, then attaches an SDL virtual
 * controller. Each input helper changes the pad or pushes an SDL event, then calls Step, which
 * pumps MonoGame's SDL event loop and ticks the game once per frame. State is read back from
 * private fields through reflection. Dispose clears the save and resets the audio state, so the
 * next runner in the same process can start sound again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brittle2.Tests
{
    // Runs the real Game1 frame by frame (MonoGame's own event pump, then Tick) and presses buttons
    // on an SDL virtual game controller.
    sealed class GameRunner : IDisposable
    {
        /// <summary>
        /// Button numbers follow SDL's game controller order. Up to Right are consecutive, and Play
        /// relies on that.
        /// </summary>
        public const int A = 0, B = 1, Back = 4, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14;

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);
        [DllImport("libSDL2-2.0.so.0")] static extern uint SDL_GetWindowID(IntPtr window);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        public readonly Game1 Game = new Game1();
        private readonly object platform;
        private readonly IntPtr pad;

        /// <summary>
        /// A non-null save is written as the whole save file before the game starts. Null leaves no
        /// save at all.
        /// </summary>
        public GameRunner(string save = null)
        {
            DeleteSave();
            if (save != null)
            {
                using (StreamWriter writer = new StreamWriter(Store.CreateFile(SaveFile)))
                {
                    writer.Write(save);
                }
            }
            Game.RunOneFrame();
            // Platform is a private member of the base Game class, so it is looked up on
            // typeof(Game).
            platform = Get<object>(typeof(Game), Game, "Platform");
            // Type 1 is SDL's game controller joystick type, with 6 axes, 15 buttons and no hats.
            // The attach call returns the device index that is then opened.
            pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            Step(2);
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                // SdlRunLoop takes pending SDL events, such as pad changes and window focus
                // events, before Tick runs. Input set before Step is therefore seen in that
                // frame's update.
                platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
                Game.Tick();
            }
        }

        /// <summary>
        /// Each button is held for two frames and released for two, so the game sees it go down and
        /// back up before the next button.
        /// </summary>
        public void Press(params int[] buttons)
        {
            foreach (int button in buttons)
            {
                SDL_JoystickSetVirtualButton(pad, button, 1);
                Step(2);
                SDL_JoystickSetVirtualButton(pad, button, 0);
                Step(2);
            }
        }

        // Presses the d-pad for each of U, D, L, R and waits for the move to end.
        public void Play(string moves)
        {
            foreach (char move in moves)
            {
                // U, D, L and R give 11, 12, 13 and 14. For example, R gives Up + 3 = 14.
                Press(Up + "UDLR".IndexOf(move));
                // Waits, at most 30 frames, until the player and the enemies report ready.
                for (int i = 0; i < 30 && !(Manager.getPlayer().checkIfReady() && Manager.getPlayer().checkIfEnemiesReady(Enemies)); i++)
                {
                    Step();
                }
            }
        }

        // Sends the window the event of gaining or losing the input focus, as a window manager would.
        public void Focus(bool gained)
        {
            // SDL_Event is 56 bytes. The layout is type 0x200 (SDL_WINDOWEVENT) at offset 0, the
            // window id at offset 8, and the event code at offset 12.
            byte[] windowEvent = new byte[56];
            BitConverter.GetBytes(0x200).CopyTo(windowEvent, 0);
            BitConverter.GetBytes(SDL_GetWindowID(Game.Window.Handle)).CopyTo(windowEvent, 8);
            windowEvent[12] = (byte)(gained ? 12 : 13);
            SDL_PushEvent(windowEvent);
            Step();
        }

        // Tilts the left stick's axis (0: x, 1: y, down positive) and lets it go.
        public void Stick(int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(pad, axis, value);
            Step(2);
            SDL_JoystickSetVirtualAxis(pad, axis, 0);
            Step(2);
        }

        public T Get<T>(string field)
        {
            return Get<T>(Game, field);
        }

        public static T Get<T>(object owner, string field)
        {
            return Get<T>(owner.GetType(), owner, field);
        }

        /// <summary>
        /// The type is passed explicitly because GetField with NonPublic | Instance does not find
        /// private fields declared on a base class.
        /// </summary>
        static T Get<T>(Type type, object owner, string field)
        {
            return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public string State
        {
            get { return Get<object>("gameState").ToString(); }
        }

        public Manager Manager
        {
            get { return Get<Manager>("manager"); }
        }

        public MapSelectionManager MapSelection
        {
            get { return Get<MapSelectionManager>("mapSelectionManager"); }
        }

        public List<Tile> Tiles
        {
            get { return Get<List<Tile>>(Manager, "tileList"); }
        }

        public List<Enemy> Enemies
        {
            get { return Get<List<Enemy>>(Manager, "enemyList"); }
        }

        public int CurrentMap
        {
            get { return Get<int>(Manager, "currentMap"); }
        }

        public float Meter
        {
            get { return Get<float>(Manager, "meterLengthNum"); }
        }

        public const string SaveFile = "BrittleGameSave.txt";

        public static IsolatedStorageFile Store
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        public static string ReadSave()
        {
            // FileMode.Open throws when no save exists.
            using (StreamReader reader = new StreamReader(Store.OpenFile(SaveFile, FileMode.Open)))
            {
                return reader.ReadToEnd();
            }
        }

        public static void DeleteSave()
        {
            if (Store.FileExists(SaveFile))
            {
                Store.DeleteFile(SaveFile);
            }
        }

        public bool Exiting
        {
            get { return Get<int>(platform, "_isExiting") > 0; }
        }

        public void Dispose()
        {
            Game.Dispose();
            DeleteSave();
            // MonoGame shuts OpenAL down with the game, but only sets it up for the first game of a process.
            FieldInfo sound = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            // The state enum is not public, so its value is parsed by name.
            sound.SetValue(null, Enum.Parse(sound.FieldType, "NotInitialized"));
        }
    }
}
