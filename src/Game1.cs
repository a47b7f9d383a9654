using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Brittle2
{
    /// <summary>
    /// Top-level game. It is a state machine over GameState that reads one gamepad per frame and
    /// drives the menus itself. Play is handed to the Manager component and map choice to the
    /// MapSelectionManager component.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        enum GameState
        {
            Start, 
            InGame, 
            GameOver,
            MapSelect, 
            Instructions, 
            GameWon, 
            TrialEnd, 
            SplashScreen
        }

        private Manager manager;
        private MapSelectionManager mapSelectionManager;

        private Texture2D startButton;
        private Texture2D startLastMapButton;
        private Texture2D mapSelect;
        private Texture2D retryButton;

        private Texture2D gameOverQuit;
        private Texture2D instructionsButton;

        private Texture2D exitButton;

        private Texture2D pointer;

        private Vector2 startLocation = new  Vector2(100, 40);
        private Vector2 startLastLocation = new Vector2(100, 120);
        private Vector2 mapSelectLocation = new Vector2(100, 200);
        private Vector2 instructionsLocation = new Vector2(100, 280);
        private Vector2 exitLocation = new Vector2(100, 360);
        private Vector2 titleLocation = new Vector2(140, 80);

        private IsolatedStorageFile brittleFile = IsolatedStorageFile.GetUserStoreForApplication();
        private string file = "BrittleGameSave.txt";

        private StorageDevice storageDevice;

        private Color selected = Color.Red;

        private bool isTrial;

        private bool trySaving = true;

        private GameState gameState = GameState.SplashScreen;
        private SpriteFont fonts;

        private float thumbstickDeadZone = .2F;
        private bool canMove = true;

        private Maps maps;

        private bool xAdjustUp = true;
        private int lastXAdjust;
        private int maxXAdjust = 60;

        private int maxTimeFlakes = 500;
        private int lastTimeFlakes;
        private int minTimeToggle = 600;
        private int lastTimeToggle;
        private int maxLastTimeRestarted = 180000;

        private bool canMoveMapSelect = true;

        SoundEffect downButtonSound;
        SoundEffect pointerMove;
        SoundEffect menuSound;
        SoundEffectInstance soundEffectInstance;
        SoundEffectInstance pointerMoveInstance;
        SoundEffectInstance menuSoundInstance;

        private Flake flakes;

        private bool drawMenu;

        private bool screenLocked;
        private GamerServicesComponent gamerServices;

        private bool aPressed;
        private bool bPressed;
        private bool upPressed;
        private bool downPressed;
        private bool backPressed;
        private bool leftPressed;
        private bool rightPressed;

        private bool multiplayer;
        private bool oneMap;

        private bool showPlugInController;

        private int leftThumbstick;
        private int lastMove;
        private int minDPadDown;

        private Point currentSelection;

        private RunningCharacter playerMapSelect;
        private RunningCharacter enemyMapSelect;

        private Object stateObject;

        private PlayerIndex currentPlayerIndex;

        public System.Random rand;

        private Rocks rocks;

        private int lastTimeRestarted;

        private int splashTextColor = 240;

        private int pointerXAdjust;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
            graphics.PreferredBackBufferHeight = 480;
            graphics.PreferredBackBufferWidth = 800;
            // 333333 ticks of 100 ns is about 33.3 ms per frame.
            TargetElapsedTime = TimeSpan.FromTicks(333333); //30fps
            rand = new Random();
        }

        protected override void Initialize()
        {
            // Both managers are registered as components but start disabled and hidden. They are
            // switched on per state by changeState, startMaps and the retry paths.
            manager = new Manager(this);
            Components.Add(manager);
            manager.Enabled = false;
            manager.Visible = false;

            mapSelectionManager = new MapSelectionManager(this);
            Components.Add(mapSelectionManager);
            mapSelectionManager.Enabled = false;
            mapSelectionManager.Visible = false;

            GameTime gameTime = new GameTime();
            // The gamer services component is not added to Components, so it is initialized and
            // pumped by hand here and at the top of every Update. This one pump lets
            // Guide.IsTrialMode be read before content loads.
            gamerServices = new GamerServicesComponent(this);

            gamerServices.Initialize();
            gamerServices.Update(gameTime);
            isTrial = Guide.IsTrialMode;

            // base.Initialize runs LoadContent, which calls saveData and so needs
            // mapSelectionManager. Both managers must be created before this call.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            startButton = Content.Load<Texture2D>(@"images\startbutton");
            startLastMapButton = Content.Load<Texture2D>(@"images\startlastmapbutton");
            mapSelect = Content.Load<Texture2D>(@"images\mapselect");
            fonts = Content.Load<SpriteFont>(@"fonts\Score");

            retryButton = Content.Load<Texture2D>(@"images\retry");

            gameOverQuit = Content.Load<Texture2D>(@"images\gameoverquit");
            instructionsButton = Content.Load<Texture2D>(@"images\instructionsbutton");

            exitButton = Content.Load<Texture2D>(@"images\exit");
            pointer = Content.Load<Texture2D>(@"images\pointer");

            downButtonSound = Content.Load<SoundEffect>(@"sounds\downButtonSound");
            soundEffectInstance = downButtonSound.CreateInstance();
            pointerMove = Content.Load<SoundEffect>(@"sounds\pointermove");
            pointerMoveInstance = pointerMove.CreateInstance();
            menuSound = Content.Load<SoundEffect>(@"sounds\menuSound");
            menuSoundInstance = menuSound.CreateInstance();
            // The menu loop starts at load. changeState(1) plays it again and changeState(2) stops
            // it.
            menuSoundInstance.IsLooped = true;
            menuSoundInstance.Play();

            flakes = new Flake(Content.Load<Texture2D>(@"images\flake"));
            rocks = new Rocks(Content.Load<Texture2D>(@"images\rock"));

            currentSelection.X = (int)startLocation.X;
            currentSelection.Y = (int)startLocation.Y;


            playerMapSelect = new RunningCharacter(Content.Load<Texture2D>(@"images\player2"), true);
            enemyMapSelect = new RunningCharacter(Content.Load<Texture2D>(@"images\enemy"), false);

            playerMapSelect.load();
            enemyMapSelect.load();

            string rawData = "1";
            // A missing file is created empty and seeded through saveData(1). Any storage
            // exception leaves rawData at "1" and turns off all later saving.
            try
            {
                if (!brittleFile.FileExists(file))
                {
                    IsolatedStorageFileStream createFile = brittleFile.CreateFile(file);
                    createFile.Close();
                    saveData(1);
                }
                StreamReader sr = new StreamReader(new IsolatedStorageFileStream(file, FileMode.Open, brittleFile));
                rawData = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception x)
            {
                trySaving = false;
            }
            String[] str = new string[] { "\r\n" };
            // The file holds the highest unlocked map number. Each entry split on CRLF must parse
            // as a 16-bit integer, and only the first is used. An empty file falls back to map 1.
            String[] data = rawData.Split(str, StringSplitOptions.RemoveEmptyEntries);

            List<int> lastMap = new List<int>();
            foreach (String s in data)
            {
                lastMap.Add(Convert.ToInt16(s));
            }

            if (lastMap.Count != 0)
            {
                // saveData only writes and unlocks when the number is above the last map opened,
                // so this replays the stored progress into the map selection.
                saveData(lastMap[0]);
            }
            else
            {
                saveData(1);
            }

            maps = new Maps();
            maps.setIsTrial(Guide.IsTrialMode);
            mapSelectionManager.setIsTrial(Guide.IsTrialMode);
            manager.setIsTrial(Guide.IsTrialMode);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            gamerServices.Update(gameTime);

            flakes.update(gameTime, rand);
            rocks.update(gameTime);
            // The trial flag is re-read every frame and pushed to all three holders, so a purchase
            // takes effect at once.
            isTrial = Guide.IsTrialMode;
            manager.setIsTrial(isTrial);
            mapSelectionManager.setIsTrial(isTrial);
            maps.setIsTrial(isTrial);

            lastXAdjust += gameTime.ElapsedGameTime.Milliseconds;

            // Every 60 ms the pointer bob moves one pixel, turning at +10 and -10. splashTextColor
            // moves 5 with each step, so from 240 it runs between 190 and 290.
            if (lastXAdjust >= maxXAdjust)
            {
                lastXAdjust = 0;
                if (xAdjustUp)
                {
                    pointerXAdjust++;
                    if (pointerXAdjust == 10)
                    {
                        xAdjustUp = false;
                    }
                    splashTextColor += 5;
                }
                else
                {
                    pointerXAdjust--;
                    if (pointerXAdjust == -10)
                    {
                        xAdjustUp = true;
                    }
                    splashTextColor -= 5;
                }
            }

            switch (gameState)
            {
                case GameState.Start:

                    foreach (SignedInGamer player in Gamer.SignedInGamers)
                    {
                        player.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                    }

                    break;

                case GameState.InGame:

                    foreach (SignedInGamer player in Gamer.SignedInGamers)
                    {
                        player.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
                    }

                    break;

                case GameState.SplashScreen:
                    foreach (SignedInGamer player in Gamer.SignedInGamers)
                    {
                        player.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                    }
                    break;
            }

            if (gameState != GameState.SplashScreen)
            {
                GamePadState gamepadstate = GamePad.GetState(currentPlayerIndex);

                if (!gamepadstate.IsConnected)
                {
                    showPlugInController = true;
                }
            }

            if (gameState == GameState.SplashScreen)
            {
                // Any of the four pads may press A or Start, and the last such pad becomes the
                // controlling one. aPressed and backPressed are latched so the same press is not
                // read again as a menu choice or as back in the Start state.
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    GamePadState state = GamePad.GetState(p);

                    if (state.Buttons.A == ButtonState.Pressed || state.Buttons.Start == ButtonState.Pressed)
                    {
                        aPressed = true;
                        backPressed = true;
                        currentPlayerIndex = p;

                        changeState(1);
                    }
                }
            }

            GamePadState state1 = GamePad.GetState(currentPlayerIndex);

            // Each latch clears only once its button is released. For directions the stick must
            // also be back inside the 0.2 dead zone. A held input therefore acts once.
            if (GamePad.GetState(currentPlayerIndex).Buttons.A == ButtonState.Released)
            {
                aPressed = false;
            }

            if (GamePad.GetState(currentPlayerIndex).DPad.Up == ButtonState.Released && state1.ThumbSticks.Left.Y <= thumbstickDeadZone)
            {
                upPressed = false;
            }
            if (GamePad.GetState(currentPlayerIndex).Buttons.B == ButtonState.Released)
            {
                bPressed = false;
            }
            if (GamePad.GetState(currentPlayerIndex).DPad.Down == ButtonState.Released && state1.ThumbSticks.Left.Y >= -thumbstickDeadZone)
            {
                downPressed = false;
            }
            if (GamePad.GetState(currentPlayerIndex).DPad.Left == ButtonState.Released && state1.ThumbSticks.Left.X >= -thumbstickDeadZone)
            {
                leftPressed = false;
            }
            if (GamePad.GetState(currentPlayerIndex).DPad.Right == ButtonState.Released && state1.ThumbSticks.Left.X <= thumbstickDeadZone)
            {
                rightPressed = false;
            }
            if (GamePad.GetState(currentPlayerIndex).Buttons.Back == ButtonState.Released && state1.Buttons.Start == ButtonState.Released)
            {
                backPressed = false;
            }

            // Stick codes are 1 left, 2 right, 3 up, 4 down, with positive Y meaning up. The code
            // is 0 when the stick is centred or when both axes leave the dead zone.
            if (state1.ThumbSticks.Left.Y <= thumbstickDeadZone && state1.ThumbSticks.Left.Y >= -thumbstickDeadZone)
            {
                if (state1.ThumbSticks.Left.X > thumbstickDeadZone)
                {
                    leftThumbstick = 2;
                }
                if (state1.ThumbSticks.Left.X < -thumbstickDeadZone)
                {
                    leftThumbstick = 1;
                }
            }
            else if (state1.ThumbSticks.Left.X <= thumbstickDeadZone && state1.ThumbSticks.Left.X >= -thumbstickDeadZone)
            {
                if (state1.ThumbSticks.Left.Y > thumbstickDeadZone)
                {
                    leftThumbstick = 3;
                }
                if (state1.ThumbSticks.Left.Y < -thumbstickDeadZone)
                {
                    leftThumbstick = 4;
                }
            }
            else
            {
                leftThumbstick = 0;
            }
            if (state1.ThumbSticks.Left.X <= thumbstickDeadZone && state1.ThumbSticks.Left.X >= -thumbstickDeadZone &&
                state1.ThumbSticks.Left.Y <= thumbstickDeadZone && state1.ThumbSticks.Left.Y >= -thumbstickDeadZone)
            {
                // When both axes sit in the dead zone, the block above leaves the old code in
                // place, so it is cleared here.
                leftThumbstick = 0;
            }

            // With no direction held, the repeat timers are primed. The next press then moves
            // immediately, and the map-select delay returns to 600 ms.
            if (GamePad.GetState(currentPlayerIndex).DPad.Right == ButtonState.Released &&
                GamePad.GetState(currentPlayerIndex).DPad.Up == ButtonState.Released &&
                GamePad.GetState(currentPlayerIndex).DPad.Left == ButtonState.Released &&
                GamePad.GetState(currentPlayerIndex).DPad.Down == ButtonState.Released && leftThumbstick == 0)
            {
                lastMove = minDPadDown;
                minTimeToggle = 600;
                lastTimeToggle = minTimeToggle;
            }
            lastMove += gameTime.ElapsedGameTime.Milliseconds;
            // In play a held direction repeats every minDPadDown ms, which is 0 or 200 (see
            // setSpeed). With 0 it moves every frame.
            if (lastMove >= minDPadDown)
            {
                canMove = true;
            }
            lastTimeToggle += gameTime.ElapsedGameTime.Milliseconds;

            if (lastTimeToggle >= minTimeToggle)
            {
                canMoveMapSelect = true;
            }

            // While the window is deactivated, input, component updates and drawing are all
            // skipped, because base.Update sits inside this block.
            if (!screenLocked)
            {
                manager.setScreenLocked(screenLocked);
               
                if (GamePad.GetState(currentPlayerIndex).Buttons.Back == ButtonState.Pressed || state1.Buttons.Start == ButtonState.Pressed)
                {
                    if (!backPressed)
                    {
                        backPressed = true;


                        switch (gameState)
                        {
                            case GameState.Start:
                                break;

                            case GameState.Instructions:
                                // Only Back leaves these screens; Start is ignored here.
                                if (state1.Buttons.Back == ButtonState.Pressed)
                                {
                                    playSound(2);
                                    changeState(1);
                                }
                                break;

                            case GameState.MapSelect:
                                if (state1.Buttons.Back == ButtonState.Pressed)
                                {
                                    playSound(2);
                                    changeState(1);
                                }
                                break;

                            case GameState.InGame:

                                // The first Back or Start opens the pause menu with the cursor on
                                // Retry at (250, 100). After that, Back closes it and returns the
                                // cursor to the player's tile, and Start activates the entry under
                                // the cursor.
                                if (!drawMenu)
                                {
                                    manager.setDrawMenu(true);
                                    drawMenu = true;
                                    currentSelection.X = 250;
                                    currentSelection.Y = 100;
                                    playSound(1);
                                }
                                else
                                {
                                    if (state1.Buttons.Back == ButtonState.Pressed)
                                    {
                                        manager.Enabled = true;
                                        manager.setDrawMenu(false);
                                        drawMenu = false;
                                        currentSelection.X = (int)manager.getPlayer().getCurrentTile().getLocation().X;
                                        currentSelection.Y = (int)manager.getPlayer().getCurrentTile().getLocation().Y;
                                        playSound(1);
                                    }
                                    else if (state1.Buttons.Start == ButtonState.Pressed)
                                    {
                                        Rectangle retryButton = new Rectangle(250, 80, this.retryButton.Width, this.retryButton.Height);
                                        Rectangle quitButton = new Rectangle(250, 280, this.gameOverQuit.Width, this.gameOverQuit.Height);

                                        if (retryButton.Contains(currentSelection))
                                        {
                                            playSound(0);
                                            gameState = GameState.InGame;
                                            manager.retryMap();
                                            manager.setDrawMenu(false);
                                            drawMenu = false;
                                        }
                                        else if (quitButton.Contains(currentSelection))
                                        {
                                            playSound(0);
                                            manager.stopBackgroundMusic();
                                            drawMenu = false;

                                            manager.setDrawMenu(false);
                                            changeState(1);
                                        }
                                    }
                                }

                                break;

                            case GameState.GameWon:
                                changeState(1);
                                break;

                            case GameState.GameOver:
                                changeState(1);
                                break;

                            case GameState.TrialEnd:
                                changeState(1);
                                break;
                        }
                    }
                }

                // B backs out of Instructions and MapSelect and closes the pause menu, like Back.
                if (GamePad.GetState(currentPlayerIndex).Buttons.B == ButtonState.Pressed && !bPressed)
                {
                    bPressed = true;
                    if (gameState == GameState.Instructions || gameState == GameState.MapSelect)
                    {
                        playSound(2);
                        changeState(1);
                    }
                    else if (gameState == GameState.InGame && drawMenu)
                    {
                        manager.Enabled = true;
                        manager.setDrawMenu(false);
                        this.drawMenu = false;
                        currentSelection.X = (int)manager.getPlayer().getCurrentTile().getLocation().X;
                        currentSelection.Y = (int)manager.getPlayer().getCurrentTile().getLocation().Y;
                        playSound(1);
                    }
                }

                if (GamePad.GetState(currentPlayerIndex).DPad.Down == ButtonState.Pressed || leftThumbstick == 4)
                {
                    if (!downPressed)
                    {
                        downPressed = true;
                        Rectangle start = new Rectangle((int)startLocation.X, (int)startLocation.Y, startButton.Width, startButton.Height);
                        Rectangle startLast = new Rectangle((int)startLastLocation.X, (int)startLastLocation.Y, startLastMapButton.Width, startLastMapButton.Height);
                        Rectangle mapSelect = new Rectangle((int)mapSelectLocation.X, (int)mapSelectLocation.Y, this.mapSelect.Width, this.mapSelect.Height);
                        Rectangle instructions = new Rectangle((int)instructionsLocation.X, (int)instructionsLocation.Y, this.instructionsButton.Width, this.instructionsButton.Height);
                        Rectangle exit = new Rectangle((int)exitLocation.X, (int)exitLocation.Y, exitButton.Width, exitButton.Height);
                        switch (gameState)
                        {
                            case GameState.Start:


                                // Cursor positions sit one pixel inside a button so
                                // Rectangle.Contains matches. Down cycles Start, Start Last, Map
                                // Select, Instructions, Exit and wraps.
                                if (start.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)startLastLocation.X + 1;
                                    currentSelection.Y = (int)startLastLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (startLast.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)mapSelectLocation.X + 1;
                                    currentSelection.Y = (int)mapSelectLocation.Y + 1;
                                    playSound(1);
                                }

                                else if (mapSelect.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)instructionsLocation.X + 1;
                                    currentSelection.Y = (int)instructionsLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (instructions.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)exitLocation.X + 1;
                                    currentSelection.Y = (int)exitLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (exit.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)startLocation.X + 1;
                                    currentSelection.Y = (int)startLocation.Y + 1;
                                    playSound(1);
                                }
                                break;

                            case GameState.MapSelect:
                                // On the options column (X above 400) rows sit at Y 36, 76 and
                                // 104. Down from 36 or 76 goes to 104. Neither this nor the Up
                                // handler sets Y to 76.
                                if (currentSelection.X > 400)
                                {

                                    if (currentSelection.Y == 76)
                                    {
                                        currentSelection.Y = 104;
                                        playSound(1);
                                    }
                                    else if (currentSelection.Y == 36)
                                    {
                                        currentSelection.Y = 104;
                                        playSound(1);
                                    }
                                }

                                break;


                            case GameState.InGame:
                                if (this.drawMenu)
                                {
                                    // Pause and game-over cursors use Y 100 and 299, inside the
                                    // Retry box at Y 80 and the Quit box at Y 280. Those textures
                                    // must be taller than 20 and 19 px respectively.
                                    if (currentSelection.Y <= 150)
                                    {
                                        playSound(1);
                                        currentSelection.Y = 299;
                                    }
                                }
                                break;

                            case GameState.GameOver:
                                if (currentSelection.Y <= 150)
                                {
                                    playSound(1);
                                    currentSelection.Y = 299;
                                }
                                break;

                            case GameState.TrialEnd:
                                if (currentSelection.Y <= 150)
                                {
                                    playSound(1);
                                    // On the trial screen, Y 281 falls in the 50 px box at Y 280
                                    // and Y 141 in the one at Y 140.
                                    currentSelection.Y = 281;
                                }
                                break;
                        }



                    }

                    // Grid moves repeat while held. The first is immediate, the second waits 599
                    // ms and later ones 50 ms. The values 600 and 599 only mark which step comes
                    // next.
                    if (gameState == GameState.MapSelect && currentSelection.X <= 400)
                    {
                        if (canMoveMapSelect)
                        {
                            canMoveMapSelect = false;
                            lastTimeToggle = 0;
                            if (minTimeToggle == 600)
                            {
                                minTimeToggle = 599;
                            }
                            else if (minTimeToggle == 599)
                            {
                                minTimeToggle = 50;
                            }
                            currentSelection = mapSelectionManager.setMapTile(currentSelection, false);
                        }
                    }
                    // Moves are blocked while the pause menu is open or the manager is fading. The
                    // point handed over lies beside the current tile's location: 70 px below for
                    // Down, 5 px above for Up, 5 px left for Left, 70 px right for Right.
                    if (gameState == GameState.InGame && !drawMenu && !manager.checkIfFading())
                    {
                       
                        if (canMove)
                        {
                            canMove = false;
                            lastMove = 0;

                            // In multiplayer the active side moves: the player if active,
                            // otherwise the manager's active enemy.
                            if (multiplayer)
                            {
                                if (manager.getPlayer().isActive())
                                {
                                    manager.updateMultiplayer(
                     new Vector2(manager.getPlayer().getCurrentTile().getLocation().X, manager.getPlayer().getCurrentTile().getLocation().Y + 70));
                                }
                                else
                                {
                                    manager.updateMultiplayer(
     new Vector2(manager.getActiveEnemy().getCurrentTile().getLocation().X, manager.getActiveEnemy().getCurrentTile().getLocation().Y + 70));
                                }
                            }
                            else
                            {
                                manager.updatePlayer(
      new Vector2(manager.getPlayer().getCurrentTile().getLocation().X, manager.getPlayer().getCurrentTile().getLocation().Y + 70));
                            }
                        }
                    }
                }
                if (GamePad.GetState(currentPlayerIndex).DPad.Up == ButtonState.Pressed || leftThumbstick == 3)
                {
                    if (!upPressed)
                    {
                        upPressed = true;

                        Rectangle start = new Rectangle((int)startLocation.X, (int)startLocation.Y, startButton.Width, startButton.Height);
                        Rectangle startLast = new Rectangle((int)startLastLocation.X, (int)startLastLocation.Y, startLastMapButton.Width, startLastMapButton.Height);
                        Rectangle mapSelect = new Rectangle((int)mapSelectLocation.X, (int)mapSelectLocation.Y, this.mapSelect.Width, this.mapSelect.Height);
                        Rectangle instructions = new Rectangle((int)instructionsLocation.X, (int)instructionsLocation.Y, this.instructionsButton.Width, this.instructionsButton.Height);
                        Rectangle exit = new Rectangle((int)exitLocation.X, (int)exitLocation.Y, exitButton.Width, exitButton.Height);
                        switch (gameState)
                        {
                            case GameState.Start:
                                // Up walks the same list backwards, wrapping from Start to Exit.
                                if (start.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)exitLocation.X + 1;
                                    currentSelection.Y = (int)exitLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (startLast.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)startLocation.X + 1;
                                    currentSelection.Y = (int)startLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (mapSelect.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)startLastLocation.X + 1;
                                    currentSelection.Y = (int)startLastLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (instructions.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)mapSelectLocation.X + 1;
                                    currentSelection.Y = (int)mapSelectLocation.Y + 1;
                                    playSound(1);
                                }
                                else if (exit.Contains(currentSelection))
                                {
                                    currentSelection.X = (int)instructionsLocation.X + 1;
                                    currentSelection.Y = (int)instructionsLocation.Y + 1;
                                    playSound(1);
                                }
                                break;

                            case GameState.MapSelect:
                                if (currentSelection.X > 400)
                                {

                                    if (currentSelection.Y == 104)
                                    {
                                        currentSelection.Y = 36;
                                        playSound(1);
                                    }
                                    else if (currentSelection.Y == 76)
                                    {
                                        currentSelection.Y = 36;
                                        playSound(1);
                                    }
                                }
                                break;

                            case GameState.InGame:
                                if (this.drawMenu)
                                {
                                    if (currentSelection.Y >= 280)
                                    {
                                        playSound(1);
                                        currentSelection.Y = 100;
                                    }
                                }
                                break;

                            case GameState.GameOver:
                                if (currentSelection.Y >= 280)
                                {
                                    playSound(1);
                                    currentSelection.Y = 100;
                                }
                                break;

                            case GameState.TrialEnd:
                                if (currentSelection.Y >= 280)
                                {
                                    playSound(1);
                                    currentSelection.Y = 141;
                                }
                                break;
                        }
                    }
                    if (gameState == GameState.MapSelect && currentSelection.X <= 400)
                    {
                        if (canMoveMapSelect)
                        {
                            canMoveMapSelect = false;
                            lastTimeToggle = 0;
                            if (minTimeToggle == 600)
                            {
                                minTimeToggle = 599;
                            }
                            else if (minTimeToggle == 599)
                            {
                                minTimeToggle = 50;
                            }
                            currentSelection = mapSelectionManager.setMapTile(currentSelection, true);
                        }
                    }
                    if (gameState == GameState.InGame && !drawMenu && !manager.checkIfFading())
                    {
                        if (canMove)
                        {
                            canMove = false;
                            lastMove = 0;

                            if (multiplayer)
                            {
                                if (manager.getPlayer().isActive())
                                {
                                    manager.updateMultiplayer(
                      new Vector2(manager.getPlayer().getCurrentTile().getLocation().X, manager.getPlayer().getCurrentTile().getLocation().Y - 5));
                                }
                                else
                                {
                                    manager.updateMultiplayer(
    new Vector2(manager.getActiveEnemy().getCurrentTile().getLocation().X, manager.getActiveEnemy().getCurrentTile().getLocation().Y - 5));
                                }
                            }
                            else
                            {
                                manager.updatePlayer(
     new Vector2(manager.getPlayer().getCurrentTile().getLocation().X, manager.getPlayer().getCurrentTile().getLocation().Y - 5));
                            }

                        }
                    }
                }
                if (GamePad.GetState(currentPlayerIndex).DPad.Left == ButtonState.Pressed || leftThumbstick == 1)
                {
                    if (!leftPressed)
                    {
                        leftPressed = true;

                        switch (gameState)
                        {
                            case GameState.MapSelect:
                                // Left from the options column returns to the first grid cell at
                                // (191, 65), the same spot changeState(4) uses.
                                if (currentSelection.X > 400)
                                {
                                    currentSelection.X = 191;
                                    currentSelection.Y = 65;
                                    playSound(1);
                                }
                                break;
                        }

                    }
                    if (gameState == GameState.InGame && !drawMenu && !manager.checkIfFading())
                    {
                       
                        if (canMove)
                        {
                            canMove = false;
                            lastMove = 0;

                            if (multiplayer)
                            {
                                if (manager.getPlayer().isActive())
                                {
                                    manager.updateMultiplayer(
                        new Vector2(manager.getPlayer().getCurrentTile().getLocation().X - 5, manager.getPlayer().getCurrentTile().getLocation().Y));
                                }
                                else
                                {
                                    manager.updateMultiplayer(
 new Vector2(manager.getActiveEnemy().getCurrentTile().getLocation().X - 5, manager.getActiveEnemy().getCurrentTile().getLocation().Y));
                                }
                            }
                            else
                            {
                                manager.updatePlayer(
new Vector2(manager.getPlayer().getCurrentTile().getLocation().X - 5, manager.getPlayer().getCurrentTile().getLocation().Y));
                            }
                        }
                    }

                }

                if (GamePad.GetState(currentPlayerIndex).DPad.Right == ButtonState.Pressed || leftThumbstick == 2)
                {
                    if (!rightPressed)
                    {
                        rightPressed = true;

                        switch (gameState)
                        {
                            case GameState.MapSelect:
                                // Right from the grid jumps to the top option at (491, 36).
                                if (currentSelection.X < 400)
                                {
                                    currentSelection.X = 491;
                                    currentSelection.Y = 36;
                                    playSound(1);
                                }
                                break;
                        }
                    }
                    if (gameState == GameState.InGame && !drawMenu && !manager.checkIfFading())
                    {

                        if (canMove)
                        {
                            canMove = false;
                            lastMove = 0;

                            if (multiplayer)
                            {
                                if (manager.getPlayer().isActive())
                                {
                                    manager.updateMultiplayer(
                        new Vector2(manager.getPlayer().getCurrentTile().getLocation().X + 70, manager.getPlayer().getCurrentTile().getLocation().Y));
                                }
                                else
                                {
                                    manager.updateMultiplayer(
 new Vector2(manager.getActiveEnemy().getCurrentTile().getLocation().X + 70, manager.getActiveEnemy().getCurrentTile().getLocation().Y));
                                }
                            }
                            else
                            {
                                manager.updatePlayer(
new Vector2(manager.getPlayer().getCurrentTile().getLocation().X + 70, manager.getPlayer().getCurrentTile().getLocation().Y));
                            }
                        }
                    }
                }

                if (GamePad.GetState(currentPlayerIndex).Buttons.A == ButtonState.Pressed && !aPressed)
                {
                    aPressed = true;

                    Rectangle start = new Rectangle((int)startLocation.X, (int)startLocation.Y, startButton.Width, startButton.Height);
                    Rectangle startLast = new Rectangle((int)startLastLocation.X, (int)startLastLocation.Y, startLastMapButton.Width, startLastMapButton.Height);
                    Rectangle mapSelect = new Rectangle((int)mapSelectLocation.X, (int)mapSelectLocation.Y, this.mapSelect.Width, this.mapSelect.Height);
                    Rectangle instructions = new Rectangle((int)instructionsLocation.X, (int)instructionsLocation.Y, this.instructionsButton.Width, this.instructionsButton.Height);
                    Rectangle exit = new Rectangle((int)exitLocation.X, (int)exitLocation.Y, exitButton.Width, exitButton.Height);
                    // A 1×1 rectangle at the cursor, so Contains needs the whole point inside the
                    // button.
                    Rectangle selectionRect = new Rectangle(currentSelection.X, currentSelection.Y, 1, 1);


                    switch (gameState)
                    {
                        case GameState.Start:

                            // A new game is single player over all maps, starting at map 0.
                            if (start.Contains(selectionRect))
                            {
                                playSound(0);
                                mapSelectionManager.setMultiplayer(false);
                                mapSelectionManager.setOneMapOnly(false);
                                manager.setMultiplayer(false);
                                setMultiplayer(false);
                                setOneMapOnly(false);
                                manager.LoadMap(0);
                                changeState(2);
                            }
                            else if (mapSelect.Contains(selectionRect))
                            {
                                playSound(0);
                                changeState(4);
                                mapSelectionManager.Enabled = true;
                                mapSelectionManager.Visible = true;
                                mapSelectionManager.resetTiles();

                            }
                            else if (startLast.Contains(selectionRect))
                            {
                                playSound(0);
                                mapSelectionManager.setMultiplayer(false);
                                mapSelectionManager.setOneMapOnly(false);
                                manager.setMultiplayer(false);
                                setMultiplayer(false);
                                setOneMapOnly(false);
                                // In trial mode, resuming is capped at map 4 once the last opened
                                // map is 5 or above.
                                if (isTrial)
                                {
                                    if (mapSelectionManager.getLastMapOpened() >= 5)
                                    {
                                        manager.LoadMap(4);
                                    }
                                    else
                                    {
                                        manager.LoadMap(mapSelectionManager.getLastMapOpened());
                                    }
                                }
                                else
                                {
                                    manager.LoadMap(mapSelectionManager.getLastMapOpened());
                                }
                                changeState(2);
                            }
                            else if (instructions.Contains(selectionRect))
                            {
                                playSound(0);
                                changeState(5);
                            }
                            else if (exit.Contains(selectionRect))
                                Exit();
                            break;

                        case GameState.InGame:
                            if (drawMenu)
                            {
                                Rectangle retry = new Rectangle(250, 80, this.retryButton.Width, this.retryButton.Height);
                                Rectangle quit = new Rectangle(250, 280, this.gameOverQuit.Width, this.gameOverQuit.Height);

                                if (retry.Contains(selectionRect))
                                {
                                    playSound(0);
                                    gameState = GameState.InGame;
                                    manager.retryMap();
                                    manager.setDrawMenu(false);
                                    drawMenu = false;
                                }
                                else if (quit.Contains(selectionRect))
                                {
                                    playSound(0);
                                    manager.stopBackgroundMusic();
                                    drawMenu = false;

                                    manager.setDrawMenu(false);
                                    changeState(1);
                                }
                            }

                            break;

                        case GameState.GameOver:

                            // The manager is switched off on any A press here; only Retry turns it
                            // back on.
                            manager.Enabled = false;
                            manager.Visible = false;

                            Rectangle gameOverRetryRect = new Rectangle(250, 80, this.retryButton.Width, this.retryButton.Height);
                            Rectangle gameOverQuitRect = new Rectangle(250, 280, this.gameOverQuit.Width, this.gameOverQuit.Height);

                            if (gameOverRetryRect.Contains(selectionRect))
                            {
                                playSound(0);
                                gameState = GameState.InGame;
                                manager.retryMap();
                                manager.Enabled = true;
                                manager.Visible = true;
                            }
                            else if (gameOverQuitRect.Contains(selectionRect))
                            {
                                playSound(0);
                                changeState(1);
                            }

                            break;

                        case GameState.MapSelect:
                            // Options are picked by exact row Y. Row 36 toggles one-map-only, row
                            // 76 toggles multiplayer in all three holders, and any other row
                            // toggles speed. Left of X 300 the cursor picks a map.
                            if (currentSelection.X > 300)
                            {
                                if (currentSelection.Y == 36)
                                {
                                    if (oneMap)
                                    {
                                        oneMap = false;

                                        mapSelectionManager.setOneMapOnly(oneMap);
                                    }
                                    else
                                    {
                                        oneMap = true;
                                        mapSelectionManager.setOneMapOnly(oneMap);
                                    }
                                }
                                else if (currentSelection.Y == 76)
                                {
                                    if (multiplayer)
                                    {
                                        multiplayer = false;
                                        mapSelectionManager.setMultiplayer(multiplayer);
                                        manager.setMultiplayer(multiplayer);
                                        setMultiplayer(multiplayer);
                                    }
                                    else
                                    {
                                        multiplayer = true;
                                        mapSelectionManager.setMultiplayer(multiplayer);
                                        manager.setMultiplayer(multiplayer);
                                        setMultiplayer(multiplayer);
                                    }
                                }
                                else
                                {
                                    mapSelectionManager.setSpeed();
                                }
                            }
                            else
                            {
                                mapSelectionManager.selectMap(currentSelection);
                            }
                            break;

                        case GameState.Instructions:

                            Rectangle backTextRect = new Rectangle(700, 420, 80, 40);
                            {
                                if (backTextRect.Contains(selectionRect))
                                {
                                    playSound(0);
                                    changeState(1);
                                }
                            }
                            break;

                        case GameState.GameWon:

                            manager.Enabled = false;
                            manager.Visible = false;

                            Rectangle gameWonQuitRect = new Rectangle(250, 280, this.gameOverQuit.Width, this.gameOverQuit.Height);
                            if (gameWonQuitRect.Contains(selectionRect))
                            {
                                playSound(0);
                                changeState(1);
                            }

                            break;

                        case GameState.TrialEnd:

                            // The box at Y 280 returns to the menu; the box at Y 140 opens the
                            // marketplace.
                            Rectangle marketPlace = new Rectangle(250, 280, 50, 50);
                            Rectangle purchase = new Rectangle(250, 140, 50, 50);

                            if (marketPlace.Contains(selectionRect))
                            {
                                playSound(0);
                                changeState(1);
                            }
                            else if (purchase.Contains(selectionRect))
                            {
                                // A failed marketplace call is shown in a message box with the
                                // exception text instead of propagating.
                                try
                                {
                                    Guide.ShowMarketplace(currentPlayerIndex);
                                }
                                catch (Exception e)
                                {
                                    List<string> buttons = new List<string> { "OK" };
                                    Guide.BeginShowMessageBox("Error", "Cannot access marketplace" + "\n" + e.Message, buttons, 0, MessageBoxIcon.None, null, null);
                                }
                            }

                            break;
                    }
                }


                // Once the game is bought, the trial screen closes itself.
                if (gameState == GameState.TrialEnd && !Guide.IsTrialMode)
                {
                    changeState(1);
                }

                lastTimeFlakes += gameTime.ElapsedGameTime.Milliseconds;
                // Menu flakes cycle through four batches with waits of 500, 600, 651 and 700 ms.
                // Each value also marks the next batch, so they must stay distinct. One full cycle
                // is 2451 ms, 20 flakes and one rock burst.
                if (lastTimeFlakes >= maxTimeFlakes)
                {
                    lastTimeFlakes = 0;
                    if (maxTimeFlakes == 500)
                    {
                        maxTimeFlakes = 600;
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 289, titleLocation.Y + 10));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 283, titleLocation.Y + 56));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 369, titleLocation.Y + 65));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 481, titleLocation.Y + 41));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 502, titleLocation.Y + 47));
                    }
                    else if (maxTimeFlakes == 600)
                    {
                        maxTimeFlakes = 651;
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 305, titleLocation.Y + 36));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 385, titleLocation.Y + 26));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 423, titleLocation.Y + 26));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 510, titleLocation.Y + 63));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 369, titleLocation.Y + 63));
                    }
                    else if (maxTimeFlakes == 651)
                    {
                        maxTimeFlakes = 700;
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 329, titleLocation.Y + 58));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 410, titleLocation.Y + 27));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 465, titleLocation.Y + 60));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 487, titleLocation.Y + 64));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 342, titleLocation.Y + 36));

                        rocks.generateRocks(rand);
                    }
                    else if (maxTimeFlakes == 700)
                    {
                        maxTimeFlakes = 500;
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 310, titleLocation.Y + 40));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 352, titleLocation.Y + 37));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 430, titleLocation.Y + 26));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 500, titleLocation.Y + 35));
                        flakes.makeFlakesMenu(new Vector2(titleLocation.X + 486, titleLocation.Y + 35));
                    }

                }

                if (gameState == GameState.MapSelect)
                {
                    playerMapSelect.update(gameTime);
                    enemyMapSelect.update(gameTime);
                    // After the enemy run finishes, the two map-select runners restart 180000 ms
                    // (3 minutes) later.
                    if (enemyMapSelect.getIsDone())
                    {
                        lastTimeRestarted += gameTime.ElapsedGameTime.Milliseconds;
                        if (lastTimeRestarted >= maxLastTimeRestarted)
                        {
                            lastTimeRestarted = 0;
                            playerMapSelect.restart();
                            enemyMapSelect.restart();
                        }
                    }
                }

                base.Update(gameTime);
            }

        }

        protected override void Draw(GameTime gameTime)
        {
            if (!screenLocked)
            {
                switch (gameState)
                {
                    case GameState.Start:

                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        // Under FrontToBack sorting, buttons and pointer use layer 0 and the title
                        // background .7.
                        spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        spriteBatch.Draw(startButton, new Vector2(this.startLocation.X, this.startLocation.Y), new Rectangle(0, 0, startButton.Width, startButton.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(startLastMapButton, new Vector2(this.startLastLocation.X, this.startLastLocation.Y), new Rectangle(0, 0, startLastMapButton.Width, startLastMapButton.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(mapSelect, new Vector2(this.mapSelectLocation.X, this.mapSelectLocation.Y), new Rectangle(0, 0, mapSelect.Width, mapSelect.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(instructionsButton, new Vector2(this.instructionsLocation.X, this.instructionsLocation.Y), new Rectangle(0, 0, instructionsButton.Width, instructionsButton.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(exitButton, new Vector2(this.exitLocation.X, this.exitLocation.Y), new Rectangle(0, 0, exitButton.Width, exitButton.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
                        drawImage("background", titleLocation, .7f);
                        manager.drawBackground(spriteBatch);
                        flakes.draw(spriteBatch);
                        rocks.draw(spriteBatch);
                        drawImage("pointer", new Vector2(currentSelection.X - 20 + pointerXAdjust, currentSelection.Y + 3), 0);
                        spriteBatch.End();
                        break;

                    case GameState.InGame:

                        // Play is drawn by the Manager component through base.Draw; this only
                        // clears the screen.
                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        break;

                    case GameState.GameOver:

                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin();
                        manager.drawBackground(spriteBatch);
                        drawImage("retry", new Vector2(250, 80), 0);
                        drawImage("mainmenuButton", new Vector2(250, 280), 0);
                        drawImage("pointer", new Vector2(currentSelection.X - 22 + pointerXAdjust, currentSelection.Y - 13), 0);
                        spriteBatch.End();
                        break;

                    case GameState.MapSelect:

                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin();
                        manager.drawBackground(spriteBatch);
                        if (currentSelection.X > 400)
                        {
                            drawImage("pointer", new Vector2(currentSelection.X - 20 + pointerXAdjust, currentSelection.Y + 3), 0);
                        }
                        else
                        {
                            // On the map grid the pointer is rotated by π around its centre and
                            // drawn 100 px right of the cursor.
                            spriteBatch.Draw(Content.Load<Texture2D>(@"images\pointer"), new Vector2(currentSelection.X + 100 + pointerXAdjust, currentSelection.Y + 10), new Rectangle(0, 0, 20, 20), Color.White, MathHelper.Pi, new Vector2(10, 10), 1f, SpriteEffects.None, 0);
                        }

                        playerMapSelect.draw(gameTime, spriteBatch);
                        enemyMapSelect.draw(gameTime, spriteBatch);
                        spriteBatch.End();
                        break;

                    case GameState.Instructions:
                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin();
                        drawImage("instruction", Vector2.Zero, 0);
                        drawImage("backtext", new Vector2(540, 410), 0);
                        spriteBatch.End();
                        break;

                    case GameState.GameWon:

                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        drawImage("gamewontext", new Vector2(120, 100), 0);
                        manager.drawBackground(spriteBatch);
                        drawImage("mainmenuButton", new Vector2(250, 280), 0);
                        drawImage("pointer", new Vector2(currentSelection.X - 20 + pointerXAdjust, currentSelection.Y + 3), 0);
                        spriteBatch.End();
                        break;

                    case GameState.TrialEnd:

                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        drawImage("trialmodeendtext", new Vector2(170, 100), 0);
                        manager.drawBackground(spriteBatch);
                        drawImage("mainmenuButton", new Vector2(250, 280), 0);
                        drawImage("trialpurchaseButton", new Vector2(250, 140), 0);
                        drawImage("pointer", new Vector2(currentSelection.X - 20 + pointerXAdjust, currentSelection.Y + 3), 0);
                        spriteBatch.End();
                        break;

                    case GameState.SplashScreen:
                        GraphicsDevice.Clear(Color.CornflowerBlue);
                        spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        manager.drawBackground(spriteBatch);
                        // The prompt is placed at 360 minus the width of "Press Start" in the
                        // Score font and tinted by splashTextColor.
                        drawImage("splashscreen", new Vector2(360 - (int)fonts.MeasureString("Press Start").X, 180), 0, spriteBatch, new Color(splashTextColor, splashTextColor, splashTextColor));
                        spriteBatch.End();
                        break;
                }

                base.Draw(gameTime);
            }
        }

        public void drawImage(string image, Vector2 location, float layer)
        {
            // ContentManager caches loaded assets, so this per-frame Load returns the same texture
            // after the first call.
            Texture2D loadedImage = this.Content.Load<Texture2D>(@"images\" + image);
            spriteBatch.Draw(loadedImage, location, new Rectangle(0, 0, loadedImage.Width, loadedImage.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, layer);

        }

        public void drawImage(string image, Vector2 location, float layer, SpriteBatch spriteBatch)
        {
            Texture2D loadedImage = this.Content.Load<Texture2D>(@"images\" + image);
            spriteBatch.Draw(loadedImage, location, new Rectangle(0, 0, loadedImage.Width, loadedImage.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, layer);
        }

        public void drawImage(string image, Vector2 location, float layer, SpriteBatch spriteBatch, Color color)
        {
            Texture2D loadedImage = this.Content.Load<Texture2D>(@"images\" + image);
            spriteBatch.Draw(loadedImage, location, new Rectangle(0, 0, loadedImage.Width, loadedImage.Height), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, layer);
        }
        public void drawImage(string image, Vector2 location, float layer, Color color)
        {
        }

        /// <summary>
        /// Codes are 1 Start, 2 InGame, 3 GameOver, 4 MapSelect, 5 Instructions, 6 GameWon and 7
        /// TrialEnd; any other value does nothing. Each code sets which components run and where
        /// the cursor starts.
        /// </summary>
        public void changeState(int state)
        {
            if (state == 1)
            {
                gameState = GameState.Start;
                menuSoundInstance.Play();
                mapSelectionManager.Enabled = false;
                mapSelectionManager.Visible = false;
                manager.Enabled = false;
                manager.Visible = false;
                currentSelection.X = (int)startLocation.X;
                currentSelection.Y = (int)startLocation.Y;
            }
            else if (state == 2)
            {
                gameState = GameState.InGame;
                menuSoundInstance.Stop();
                mapSelectionManager.Enabled = false;
                mapSelectionManager.Visible = false;
                manager.Enabled = true;
                manager.Visible = true;
            }
            else if (state == 3)
            {
                manager.Enabled = false;
                manager.Visible = false;
                gameState = GameState.GameOver;
                currentSelection.X = 251;
                currentSelection.Y = 100;
            }
            else if (state == 4)
            {
                gameState = GameState.MapSelect;
                mapSelectionManager.Enabled = true;
                mapSelectionManager.Visible = true;

                manager.Enabled = false;
                manager.Visible = false;

                currentSelection.X = 191;
                currentSelection.Y = 65;
            }
            else if (state == 5)
            {
                // Instructions leaves the components and the cursor as they were.
                gameState = GameState.Instructions;
            }
            else if (state == 6)
            {
                currentSelection.X = 251;
                currentSelection.Y = 281;
                manager.Enabled = false;
                manager.Visible = false;
                gameState = GameState.GameWon;
            }

            else if (state == 7)
            {
                manager.Enabled = false;
                manager.Visible = false;
                currentSelection.X = 251;
                currentSelection.Y = 141;
                gameState = GameState.TrialEnd;
            }

        }

        /// <summary>
        /// Loads mapNumber, then enters play with the same component settings as changeState(2).
        /// </summary>
        public void startMaps(int mapNumber)
        {
            menuSoundInstance.Stop();
            manager.LoadMap(mapNumber);
            gameState = GameState.InGame;
            manager.Enabled = true;
            manager.Visible = true;
            mapSelectionManager.Enabled = false;
            mapSelectionManager.Visible = false;
        }

        public void setOneMapOnly(bool oneMapOnlyCheck)
        {
            oneMap = oneMapOnlyCheck;
            manager.setOneMapOnly(oneMapOnlyCheck);
        }

        public void setMultiplayer(bool multiplayer)
        {
            this.multiplayer = multiplayer;
            manager.setMultiplayer(multiplayer);
        }

        /// <summary>
        /// Progress only grows: a number not above the last opened map is ignored. The file is
        /// overwritten with the bare number. Write errors are swallowed, but maps are still
        /// unlocked when saving is off or fails.
        /// </summary>
        public void saveData(int mapNumber)
        {
            if (mapNumber > mapSelectionManager.getLastMapOpened())
            {
                if (trySaving)
                {
                    try
                    {
                        string newMap = mapNumber + "";
                        StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(file, FileMode.Create, brittleFile));
                        
                        sw.Write(newMap);
                        sw.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }

                mapSelectionManager.unlockMaps(mapNumber);
            }
        }

        public void playSound(int soundNum)
        {
            if (soundNum == 0)
            {
                soundEffectInstance.Play();
            }
            else if (soundNum == 1)
            {
                pointerMoveInstance.Play();
            }
            else if (soundNum == 2)
            {
                // The lowered pitch stays on that instance, so a fresh instance replaces it for
                // later sounds while the old one finishes.
                soundEffectInstance.Pitch = -.5F;
                soundEffectInstance.Play();
                soundEffectInstance = downButtonSound.CreateInstance();
            }
        }

        public int[] getEnemyInformation(int mapNumber)
        {
            return manager.getEnemyInformation(mapNumber);
        }

        /// <summary>
        /// Sets the repeat gap for held movement: 0 ms when false, 200 ms when true.
        /// </summary>
        public void setSpeed(bool speed)
        {
            if (!speed)
            {
                minDPadDown = 0;
            }
            else
            {
                minDPadDown = 200;
            }

            manager.setSpeed(speed);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // Losing focus pauses the music and locks the screen, which stops Update and Draw
            // work.
            manager.pauseBackgroundMusic();
            manager.setScreenLocked(true);
            screenLocked = true;
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            // Music resumes only when returning to play, but the lock is lifted in every state.
            if (gameState.Equals(GameState.InGame))
            {
                manager.startBackgroundMusic();
                manager.setScreenLocked(false);
            }

            screenLocked = false;
        }

        public void setCurrentLocation(Point point)
        {
            currentSelection = point;
        }

        public void drawPointer(SpriteBatch spriteBatch)
        {
            // Uses the same -20/-13 offsets and bob as the game-over pointer.
            spriteBatch.Draw(pointer, new Vector2(currentSelection.X - 20 + pointerXAdjust, currentSelection.Y - 13), Color.White);
        }

        protected void GetMBResult(IAsyncResult r)
        {
            Guide.EndShowMessageBox(r);
        }

        public void showStorageDeviceSelection()
        {
            stateObject = "GetDevice for Player One";
            StorageDevice.BeginShowSelector(this.currentPlayerIndex, new AsyncCallback(GetDevice), stateObject);
        }

        void GetDevice(IAsyncResult result)
        {
            // storageDevice is set only here, when the selector completes.
            this.storageDevice = StorageDevice.EndShowSelector(result);
        }

        public void loadSaveData()
        {
            string rawData = "";
            StorageDevice.BeginShowSelector(delegate(IAsyncResult asyncResult)
            {
                StorageDevice device = StorageDevice.EndShowSelector(asyncResult);
                // A null device ends loading with nothing read.
                if (device == null)
                {
                    return;
                }

                device.BeginOpenContainer("Brittle save file", delegate(IAsyncResult async2)
                {
                    using (StorageContainer container = device.EndOpenContainer(async2))
                    {
                        if (container.FileExists(file))
                        {
                            using (StreamReader sr = new StreamReader(container.OpenFile(file, FileMode.Open)))
                            {
                                while (!sr.EndOfStream)
                                {
                                    rawData = sr.ReadLine();
                                    String[] str = new string[] { "\r\n" };
                                    String[] data = rawData.Split(str, StringSplitOptions.RemoveEmptyEntries);
                                    List<int> lastMap = new List<int>();

                                    foreach (String s in data)
                                    {
                                        lastMap.Add(Convert.ToInt16(s));
                                    }

                                    // Each line read goes through saveData, so only values above
                                    // the last opened map take effect.
                                    saveData(lastMap[0]);
                                }
                            }
                        }
                        else
                        {
                            using (StreamWriter sw = new StreamWriter(container.CreateFile("SomeFile.txt")))
                            {
                                sw.WriteLine("Hello, world!");
                            }
                        }
                    }
                }, null);
            }, null);
        }
    }
}
