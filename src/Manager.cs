/*
 * Runs one level of a tile-hopping game inside the XNA component loop. LoadMap turns a map's grid
 * of numbers into linked Tile objects, places the Player and any Enemy pieces, and sets the goal.
 * Touch input arrives through updatePlayer, which moves a piece to a tapped neighbouring tile,
 * counts moves toward the goal meter and breaks a tile once its click count reaches three. Update
 * then advances every object, decides whether the level is won or lost, rotates turns in
 * multiplayer, and drives the fade between maps, the pulsing background tint and timed rock
 * spawns. Draw renders the board, meter, score, background, fade overlay and pause menu in one
 * depth-sorted sprite batch, while Game1 receives state changes and saves and sets the mode flags
 * through the setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Brittle2
{
	/// <summary>
	/// LoadMap must run before any Update or Draw that runs unlocked, because player is only
	/// created there; neither the constructor nor LoadContent builds a board.
	/// </summary>
	class Manager : DrawableGameComponent
	{
		/// <summary>
		/// Holds the current map's tiles in the order LoadMap created them, with empty grid cells
		/// skipped. Map data such as the start tile, the enemy spots and the breaking tiles
		/// therefore index this list and not the 50-cell grid. Broken tiles are removed during
		/// play, and LoadMap replaces the list on every load.
		/// </summary>
		private List<Tile> tileList = new List<Tile>();
        /// <summary>
        /// One Enemy per pair of candidate tiles in the map's enemy data; enemyExists records
        /// whether the last load put any here.
        /// </summary>
        private List<Enemy> enemyList = new List<Enemy>();
		/// <summary>
		/// Replaced by a new Player on every LoadMap and null until the first load.
		/// </summary>
		private Player player;

        private Texture2D meter;
        private Texture2D meterBackground;
        private Texture2D ingameBackground;
        private Texture2D ingameBackground2;
        private Texture2D ingameBackground234;
        private Texture2D quitButton;
        private Texture2D nextMapFade;
		private SpriteBatch spriteBatch;
		
        //Transitions
        private float fadeValue = 0.95f;
        /// <summary>
        /// Milliseconds between fade steps. Each step moves fadeValue, the alpha of the black
        /// overlay (0 clear, 1 fully black), by 0.03, so a full fade of about 33 steps takes
        /// roughly a second.
        /// </summary>
        private int maxDifferenceFade = 30;
        /// <summary>
        /// True while fading to black before the next map, false while fading the new map in.
        /// </summary>
        private bool fadeOut;
        /// <summary>
        /// While true, Update skips every gameplay update and the win and loss checks but keeps the
        /// fade timer running.
        /// </summary>
        private bool isFading;
        /// <summary>
        /// Milliseconds gathered since the last fade step.
        /// </summary>
        private int lastFade;

        //Creators

		private Maps maps;
		private SpriteFont score;

        //Properties for background fading
        private int backgroundColorR = 200;
        /// <summary>
        /// Red and green of the background tint move together in steps of 5 between 100 and 255
        /// (see nextBackgroundColor). Blue is never assigned, so it stays 0 and the tint is always
        /// a shade of yellow.
        /// </summary>
        private int backgroundColorG = 200;
        private int backgroundColorB;
        private int lastGameTimeColorSwitch = 0;
        /// <summary>
        /// Milliseconds between automatic tint steps; counted moves add further steps of their own.
        /// </summary>
        private int maxDifferenceGameTimeColorSwitch = 100;
        private bool increaseColor = true;

        //Other Vars
        private int lastGenerateRocks;
        /// <summary>
        /// Interval before the next rock spawn. After each spawn it moves through the cycle 2500,
        /// 1500, 3500, 4000, 3000 and back to 2500.
        /// </summary>
        private int maxLastGenerateRocks = 2500;
		/// <summary>
		/// Index of the map now loaded; reaching the goal saves currentMap + 2, and the fade
		/// advances to currentMap + 1.
		/// </summary>
		private int currentMap;
        /// <summary>
        /// Pixel height of the meter fill, from 0 up to 360 when the goal is met.
        /// </summary>
        private float meterLength = 0;
        /// <summary>
        /// Goal count of moves for the current map, set by LoadMap.
        /// </summary>
        private float maxMeterLength;
        /// <summary>
        /// Moves that have counted toward the goal on this map; Draw shows this as the score.
        /// </summary>
        private float meterLengthNum = 0;
		/// <summary>
		/// Chosen by setMeterColor from mapNumber % 3 on each load.
		/// </summary>
		private Color meterColor = Color.White;
		private bool enemyExists;
        private bool oneMapOnly;
        /// <summary>
        /// Stays true until the host calls setIsTrial.
        /// </summary>
        private bool isTrial = true;
        private bool multiplayer;
        /// <summary>
        /// Index into enemyList of the enemy whose turn it is in multiplayer. While Update hands
        /// the turn back to the player, it can briefly equal enemyList.Count.
        /// </summary>
        private int currentPlayableEnemy;
        /// <summary>
        /// Set by updateMultiplayer when the active enemy moves; Update clears it when it passes
        /// the turn on.
        /// </summary>
        private bool currentEnemyHasMoved = false;
        /// <summary>
        /// Set by updateMultiplayer after the player's move. Once the player is ready again, Update
        /// reads it and, in multiplayer, gives the turn to enemy 0.
        /// </summary>
        private bool playerHasMoved = false;
        /// <summary>
        /// Passed unchanged to setSpeed on the player and on each enemy at every map load.
        /// </summary>
        private bool movementSpeed;
        /// <summary>
        /// When true, Update freezes gameplay and every transition timer, and Draw adds the pause
        /// menu.
        /// </summary>
        private bool drawMenu;
        /// <summary>
        /// When true, Update and Draw do nothing at all, not even their base calls.
        /// </summary>
        private bool screenLocked;

        //sound effects and rocks and flake
        private SoundEffect backgroundMusic;
        /// <summary>
        /// Looped background track. LoadMap restarts it at volume 0.8, and each changeState call in
        /// this class comes right after stopping it.
        /// </summary>
        private SoundEffectInstance backgroundMusicInstance;

        private SoundEffect tileBreakSound;
        private SoundEffectInstance tileBreakSoundInstance;

        private SoundEffect finishLevel;
        private SoundEffectInstance finishLevelInstance;

        private SoundEffect lose;
        private SoundEffectInstance loseInstance;

        private SoundEffect tileMoveBreakable;
        private SoundEffect tileMoveBridge;
        private SoundEffect tileBreak;

        /// <summary>
        /// One shared instance per movement sound. LoadMap hands these to tiles by type, so every
        /// tile of a kind plays through the same instance.
        /// </summary>
        private SoundEffectInstance tileMoveBreakableInstance;
        private SoundEffectInstance tileMoveBridgeInstance;
        private SoundEffectInstance tileBreakInstance;

		private Flake flake;
        private Rocks rocks;

		/// <summary>
		/// Game1 is what later code casts Game back to for saving, state changes, the shared random
		/// generator and menu drawing.
		/// </summary>
		public Manager(Game1 game1) : base(game1)
		{ 
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			// Every texture, font and sound is loaded once here. The Maps data and the Flake and
			// Rocks effects are also created here and reused across all map loads.
			spriteBatch = new SpriteBatch(Game.GraphicsDevice);
			maps = new Maps();
            score = Game.Content.Load<SpriteFont>("fonts\\Score");

			//load images
            meter = Game.Content.Load<Texture2D>("images\\meter");
            meterBackground = Game.Content.Load<Texture2D>("images\\meterbackground");
            quitButton = Game.Content.Load<Texture2D>("images\\quitbutton");

			//load sounds
			backgroundMusic = Game.Content.Load<SoundEffect>("sounds\\background4");
            backgroundMusicInstance = backgroundMusic.CreateInstance();
		    // Only the background music loops; each other instance plays once per Play call.
		    backgroundMusicInstance.IsLooped = true;
            tileBreakSound = Game.Content.Load<SoundEffect>("sounds\\breakSound");
            tileBreakSoundInstance = tileBreakSound.CreateInstance();
            finishLevel = Game.Content.Load<SoundEffect>("sounds\\finishlevel");
            finishLevelInstance = finishLevel.CreateInstance();
            lose = Game.Content.Load<SoundEffect>("sounds\\lose");
            loseInstance = lose.CreateInstance();
            tileMoveBreakable = Game.Content.Load<SoundEffect>("sounds\\tileBreakSound2");
            tileMoveBreakableInstance = tileMoveBreakable.CreateInstance();
            tileMoveBridge = Game.Content.Load<SoundEffect>("sounds\\bridgeSound");
            tileMoveBridgeInstance = tileMoveBridge.CreateInstance();
		    ingameBackground = Game.Content.Load<Texture2D>("images\\ingamebackground");
            ingameBackground2 = Game.Content.Load<Texture2D>("images\\ingamebackground2");
            ingameBackground234 = Game.Content.Load<Texture2D>("images\\ingamebackground234");
            // The fade overlay reuses the in-game background texture. Draw tints it black with
            // fadeValue as alpha, so only its alpha matters.
            nextMapFade = Game.Content.Load<Texture2D>("images\\ingamebackground");

			flake = new Flake(Game.Content.Load<Texture2D>("images\\flake"));
            rocks = new Rocks(Game.Content.Load<Texture2D>("images\\rock"));

			base.LoadContent();
		}

		/// <summary>
		/// Calls saveData(currentMap + 2) on every frame in which the move count has reached the
		/// goal, even while the screen is locked or paused. When the screen is unlocked and
		/// unpaused, it then updates gameplay unless a fade is running, and advances the tint, fade
		/// and rock timers from ElapsedGameTime in milliseconds.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
            //If you've reached the maximum goal of the map, save the progress
            if (meterLengthNum >= maxMeterLength)
            {
                ((Game1)Game).saveData(currentMap + 2);
            }

            if (!screenLocked)
            {
                if (!drawMenu)
                {
                    //If the map is not fading, ie you have reached an end during a previous Update
                    if (!isFading)
                    {
                        //Update player, enemies, tiles, flake and rocks
                        player.update(gameTime);

                        // Enemies update only when the loaded map placed some.
                        if (enemyExists)
                        {
                            foreach (Enemy enemy in enemyList)
                            {
                                enemy.update(gameTime);
                            }
                        }
                        foreach (Tile tile in tileList)
                        {
                            tile.update(gameTime);
                        }

                        // The flake effect takes its randomness from the game's shared generator.
                        flake.update(gameTime, ((Game1)Game).rand);
                        rocks.update(gameTime);
                        
                        //check if the player is ready to make a move or not
                        if (player.checkIfReady())
                        {
                            //Case where current level reaches the goal
                            if (meterLengthNum >= maxMeterLength)
                            {
                                // Each branch makes the same saveData(currentMap + 2) call, so
                                // trial mode and the last map do not change what is saved here.
                                if (!isTrial) 
                                {   
                                    ((Game1)Game).saveData(currentMap + 2);
                                }
                                else if (maps.atLastMap())
                                {
                                    ((Game1)Game).saveData(currentMap + 2);
                                }
                                else
                                {
                                    ((Game1)Game).saveData(currentMap + 2);
                                }

                                //If this is the last map...
                                if (maps.atLastMap())
                                {
                                    //If you are playing the full run, go to the end screen for trial or full mode
                                    if (!oneMapOnly)
                                    {
                                        // At the last map of a full run the music stops and the
                                        // game moves to state 7 in trial mode or to state 6
                                        // otherwise.
                                        backgroundMusicInstance.Stop();
                                        if (isTrial)
                                        {
                                            ((Game1)Game).changeState(7);
                                        }
                                        else
                                        {
                                            ((Game1)Game).changeState(6);
                                        }
                                    }
                                    //If you are playing one map only, go to menu screen
                                    else
                                    {
                                        backgroundMusicInstance.Stop();
                                        ((Game1)Game).changeState(1);
                                    }
                                   
                                }

                                /*************  Methods not involving the last map  ***************************/

                                //If you're playing one map only mode, return to menu screen
                                else if (oneMapOnly)
                                {
                                    backgroundMusicInstance.Stop();
                                    ((Game1)Game).changeState(1);
                                }

                                //Otherwise, proceed as usual
                                else
                                {
                                    //change states to fade the next map in
                                    finishLevelInstance.Play();
                                    // Setting isFading stops gameplay updates from the next frame
                                    // on, and prepMapLoading starts the fade to black. The next
                                    // map loads only when fadeValue reaches 1.
                                    isFading = true;
                                    prepMapLoading();
                                }
                            }

                            //level is not finished, check to see it's lost, first by checking if it's in a collision course
                            //with an enemy
                            else
                            {
                                // Loss checks run only when the goal is not reached and the player
                                // is ready. Standing on an enemy's tile, having no neighbour
                                // tiles, or having every neighbour held by an enemy each stop the
                                // music, play the lose sound and call changeState(3). The checks
                                // are independent of each other.
                                foreach (Enemy enemy in enemyList)
                                {
                                    if (player.getCurrentTile() == enemy.getCurrentTile())
                                    {
                                        backgroundMusicInstance.Stop();
                                        loseInstance.Play();
                                        ((Game1)Game).changeState(3);
                                    }
                                }

                                //If player has zero neighbors...
                                if (player.getCurrentTile().getNeighbors().Count == 0)
                                {
                                    backgroundMusicInstance.Stop();
                                    loseInstance.Play();
                                    ((Game1)Game).changeState(3);
                                }

                                //Case where the current tile has a free neighbor, ie the number of neighbors not containing enemies it has
                                //is equal to the number of neighbors it has.  If that isn't the same and there are no open spaces, you've lost
                                int numInvalidNeighbors = 0, numBlockedNeighbors = 0;
                                // Counts neighbours in order until one with no enemy on it is
                                // found. With three neighbours where the first two hold enemies
                                // and the third is empty, numBlockedNeighbors ends at 2, below 3,
                                // so there is no loss. If all three held enemies, the count would
                                // reach 3 and match.
                                foreach (Tile neighbor in player.getCurrentTile().getNeighbors())
                                {
                                    // Reset for each neighbour so that it counts only the enemies
                                    // on that one tile.
                                    numInvalidNeighbors = 0;
                                    foreach (Enemy enemy in enemyList)
                                    {
                                        if (enemy.getCurrentTile() == neighbor)
                                        {
                                            numInvalidNeighbors++;
                                        }
                                    }

                                    if (numInvalidNeighbors == 0)
                                    {
                                        break;
                                    }
                                    numBlockedNeighbors++;
                                }

                                // enemyExists keeps maps without enemies from losing here. With
                                // zero neighbours the count is 0 and equal, but that case is
                                // already handled by the check above.
                                if (enemyExists && player.getCurrentTile().getNeighbors().Count == numBlockedNeighbors)
                                {
                                    backgroundMusicInstance.Stop();
                                    loseInstance.Play();
                                    ((Game1)Game).changeState(3);
                                }
                            }

                            //Case where you need to change who has the first move if you're one player and two enemies
                            if (playerHasMoved)
                            {
                                // In multiplayer the player's finished move hands the turn to
                                // enemy 0; in single player the flag is only cleared.
                                if (multiplayer)
                                {
                                    player.deactivate();
                                    currentPlayableEnemy = 0;
                                    enemyList[0].activate();
                                }
                                playerHasMoved = false;
                            }
                        }

                        //Case where you need to change who the current enemy is if you're two players and two enemies
                        if (multiplayer)
                        {
                            // An enemy's turn ends only once it has moved and finished moving, and
                            // the turn then passes to the next enemy. With two enemies: enemy 0
                            // moves, so index 1 is activated; enemy 1 moves, so the index becomes
                            // 2 and no enemy is activated. The check below then resets the index
                            // to 0 and reactivates the player.
                            if (enemyList[currentPlayableEnemy].checkIfReady() && currentEnemyHasMoved)
                            {
                                enemyList[currentPlayableEnemy].deactivate();
                                currentPlayableEnemy++;
                                currentEnemyHasMoved = false;
                                if (currentPlayableEnemy < enemyList.Count())
                                {
                                    enemyList[currentPlayableEnemy].activate();
                                }
                            }
                            if (currentPlayableEnemy >= enemyList.Count())
                            {
                                currentPlayableEnemy = 0;
                                player.activate(enemyList);
                            }
                        }
                    }


                    //Update the transitions stuff

                    //case where we are changing colors in normal mode
                    lastGameTimeColorSwitch += gameTime.ElapsedGameTime.Milliseconds;
                    // Every 100 ms of game time the tint takes one step, whether or not anyone
                    // moves.
                    if (lastGameTimeColorSwitch >= maxDifferenceGameTimeColorSwitch)
                    {
                        lastGameTimeColorSwitch = 0;
                        nextBackgroundColor();
                    }

                    //case where you are fading out to the next map
                    lastFade += gameTime.ElapsedGameTime.Milliseconds;
                    // Fade steps run every 30 ms, but only while fadeValue is not exactly 0 or 1.
                    // prepMapLoading and finishMapLoading start from 0.01 and 0.99 so that the
                    // stepping can begin.
                    if (lastFade >= maxDifferenceFade)
                    {
                        lastFade = 0;
                        if (fadeValue != 0.0f && fadeValue != 1.0f)
                        {
                            if (fadeOut)
                            {
                                fadeValue += 0.03f;
                            }
                            else 
                            {
                                fadeValue -= 0.03f;
                            }
                            //if the screen fades totally out, load the next map and begin fading in
                            if (fadeValue >= 1.0f)
                            {
                                // Once the screen is fully black, the next map loads. LoadMap ends
                                // by calling finishMapLoading (fadeValue 0.99, fading in) and
                                // clearing isFading, so isFading is set again here to keep
                                // gameplay frozen until the fade-in ends.
                                LoadMap(currentMap += 1);
                                isFading = true;
                            }
                            //Case where the level has loaded, continue with game
                            if (fadeValue <= 0.0f)
                            {
                                // Gameplay resumes once the overlay has faded back to clear.
                                isFading = false;
                            }
                        }
                    }

                    //Case of generating new rocks
                    lastGenerateRocks += gameTime.ElapsedGameTime.Milliseconds;
                    // Rock spawn timer. The interval changes after every spawn, so the gaps
                    // between spawns are uneven.
                    if (lastGenerateRocks >= maxLastGenerateRocks)
                    {
                        lastGenerateRocks = 0;
                        //This is the order we want the rocks to be, not 1-4, and they're not evenly spaced
                        if (maxLastGenerateRocks == 3500)
                        {
                            // From the start value, the interval becomes 1500 after 2500 ms, then
                            // 3500, 4000 and 3000, and then returns to 2500. A value outside this
                            // cycle would stay as it is.
                            maxLastGenerateRocks = 4000;
                        }
                        else if (maxLastGenerateRocks == 4000)
                        {
                            maxLastGenerateRocks = 3000;
                        }
                        else if (maxLastGenerateRocks == 3000)
                        {
                            maxLastGenerateRocks = 2500;
                        }
                        else if (maxLastGenerateRocks == 2500)
                        {
                            maxLastGenerateRocks = 1500;
                        }
                        else if (maxLastGenerateRocks == 1500)
                        {
                            maxLastGenerateRocks = 3500;
                        }

                        //random chance of getting like 10 rocks in one spot
                        if (maxLastGenerateRocks == 1500 && ((Game1)Game).rand.Next(1, 5) == 4) 
                        {
                            // rand.Next(1, 5) returns 1 to 4. So when the interval has just become
                            // 1500, there is a one-in-four chance of ten extra spawns, eleven in
                            // all with the call below.
                            for (int i = 0; i < 10; i++)
                            {
                                rocks.generateRocks(((Game1)Game).rand);
                            }
                        }
                        rocks.generateRocks(((Game1)Game).rand);
                    }
                }
                // base.Update runs while paused as well, but not while the screen is locked.
                base.Update(gameTime);
            }
		}

		public override void Draw(GameTime gameTime)
		{
            if (!screenLocked)
            {
                // FrontToBack sorts every sprite in this batch by its layer depth. The last
                // argument of each Draw call, not the order of the calls, decides how the board,
                // meter, background, fade overlay and menu are layered.
                spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);

                //Draw the tiles that exist
                foreach (Tile tile in tileList)
                {
                    tile.draw(gameTime, spriteBatch);
                }

                //Draw the player, the flake, and the rocks

                player.draw(gameTime, spriteBatch);

                //Draw the enemies if they exist

                if (enemyExists)
                {
                    foreach (Enemy enemy in enemyList)
                    {
                        enemy.draw(gameTime, spriteBatch);
                    }
                }

                flake.draw(spriteBatch);
                rocks.draw(spriteBatch);

                //Draw the meter stuff
                spriteBatch.Draw(meter, new Vector2(705, 60), new Rectangle(0, 0, 30, (int)meterLength), meterColor, (float)Math.PI, new Vector2(30, 360), 1.0f, SpriteEffects.None, 0.7f);
                // Both meter sprites are rotated by π about their bottom-right origin. The fill
                // drawn just before this, 30 wide and meterLength tall at (705,60), lands on x
                // 705–735 with its bottom edge at y 420 and grows upward as meterLength rises to
                // 360. This 70×400 frame covers x 686–756 and y 40–440.
                spriteBatch.Draw(meterBackground, new Vector2(686, 40), new Rectangle(0, 0, 70, 400), Color.White, (float)Math.PI, new Vector2(70, 400), 1.0f, SpriteEffects.None, 0.1f);

                //Draw the score
                string score_string = "" + meterLengthNum;
                // The score shows meterLengthNum followed by "/" and the goal, for example 12/30.
                // The second string starts at the first one's measured width, two pixels further
                // left.
                spriteBatch.DrawString(score, score_string, new Vector2(690, 15), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.7f);
                spriteBatch.DrawString(score, "/" + maxMeterLength, new Vector2(688 + score.MeasureString(score_string).X, 15), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.7f);

                //Draw the background
                spriteBatch.Draw(ingameBackground, new Vector2(0, 0), new Rectangle(0, 0, 800, 480), new Color(backgroundColorR, backgroundColorG, backgroundColorB), 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9f);
                // The background is tinted with the oscillating red and green values and paired
                // with the untinted ingameBackground234 layer at depth 0.8; drawBackground pairs
                // the same tint with ingameBackground2 instead. The fade overlay after this is
                // black with fadeValue as its alpha, so it is invisible at 0.
                spriteBatch.Draw(ingameBackground234, new Vector2(0, 0), new Rectangle(0, 0, 800, 480), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.8f);

                //Draw fade transition
                spriteBatch.Draw(nextMapFade, Vector2.Zero, new Rectangle(0, 0, 800, 480), new Color(0.0f, 0, 0, fadeValue), 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.02f);
           
                //Draw pause menu
                if (drawMenu)
                {
                    ((Game1)Game).drawImage("ingamebackground", new Vector2(0, 0), 0.05f, spriteBatch, new Color(0.0f, 0.0f, 0.0f, 0.5f));
                    ((Game1)Game).drawImage("retry", new Vector2(250, 80), 0.01f, spriteBatch);
                    ((Game1)Game).drawImage("mainmenuButton", new Vector2(250, 280), 0.01f, spriteBatch);
                    ((Game1)Game).drawPointer(spriteBatch);
                }

                // Sprites are flushed only here, after sorting. The pause menu images go through
                // Game1 helpers but into this same batch, so they are sorted with everything else.
                spriteBatch.End();
                base.Draw(gameTime);
            }
		}

        /**********************  Methods other than Draw() methods ***********************/

        //updatePlayer is a method that gets called to switch on the type of player action we need
        public void updatePlayer(Vector2 touchPosition)
        {
           /* if you want to quit the current map, you return to the menu with this as the only thing you can do.  Have fun!*/
            if (new Rectangle(700, 435, 80, 40).Contains(new Rectangle((int)touchPosition.X, (int)touchPosition.Y, 1, 1)))
            {
                // The quit area is the 80×40 rectangle at (700,435). The touch is tested as a 1×1
                // rectangle, and a hit here takes priority over any move.
                backgroundMusicInstance.Stop();
                ((Game1)Game).changeState(1);
            }

            else if (multiplayer)
            {
                // Otherwise exactly one movement handler runs: multiplayer first, then the enemy
                // mode when the map has enemies, else the plain mode.
                updateMultiplayer(touchPosition);
            }

            else if (enemyExists)
            {
                updatePlayerWithEnemies(touchPosition);
            }
            
            else 
            {
                updatePlayerNoEnemies(touchPosition);
            }
        }

        //Cases of not having enemies
        public void updatePlayerNoEnemies(Vector2 touchPosition)
        {
            // Taps are handled only when the player is ready. A tap counts when it hits a tile
            // other than the current one, and the current tile and the tapped tile must each list
            // the other as a neighbour, so a link broken in either direction blocks the move.
            if (player.checkIfReady())
            {
                for (int i = 0; i < tileList.Count(); i++)
                {
                    if (tileList[i].clicked(new Rectangle((int)touchPosition.X, (int)touchPosition.Y, 1, 1)) && player.getCurrentTile() != tileList[i] &&
                        player.getCurrentTile().checkIfNeighbor(tileList[i]) && tileList[i].checkIfNeighbor(player.getCurrentTile()))
                    {
                        player.setTileWithoutEnemy(tileList[i], tileList[i].getPlayerLocation());
                        // Moving onto a type 1 tile, which LoadMap builds with the bridge texture,
                        // never counts toward the goal. In this mode the count and the meter stop
                        // at the goal.
                        if (player.getCurrentTile().getTileType() != 1)
                        {
                            if (meterLengthNum < maxMeterLength)
                            {
                                // This is float division: with a goal of 30, each counted move
                                // adds 12 pixels, so the thirtieth move fills the 360-pixel meter.
                                meterLength += 360 / maxMeterLength;
                                meterLengthNum++;
                            }
                            nextBackgroundColor();
                        }
                        // The previous tile (getLastTile) gets one more click. At three it breaks:
                        // flakes spawn at its location, every neighbour drops it, the break sound
                        // plays and it leaves tileList, so it can no longer be tapped or entered.
                        player.getLastTile().increaseClicks();
                        if (player.getLastTile().getNumClicks() >= 3)
                        {
                            flake.makeFlakes(player.getLastTile().getLocation());
                            foreach (Tile neighbor in player.getLastTile().getNeighbors())
                            {
                                neighbor.removeNeighbor(player.getLastTile());
                            }
                            tileBreakSoundInstance.Play();
                            tileList.Remove(player.getLastTile());
                        }
                        // The player receives the current enemy and tile lists after every move.
                        player.updateEnemies(enemyList, tileList);
                    }
                }
            }
        }

        //Cases of having enemies
        public void updatePlayerWithEnemies(Vector2 touchPosition)
        {
            // The player and every enemy must have finished moving, so taps made during movement
            // are ignored.
            if (player.checkIfReady() && player.checkIfEnemiesReady(enemyList))
            {
                for (int i = 0; i < tileList.Count(); i++)
                {
                    if (tileList[i].clicked(new Rectangle((int)touchPosition.X, (int)touchPosition.Y, 1, 1)) && player.getCurrentTile() != tileList[i] &&
                        player.getCurrentTile().checkIfNeighbor(tileList[i]) && tileList[i].checkIfNeighbor(player.getCurrentTile()))
                    {
                        // checker stays true only when no enemy stands on the tapped tile; the
                        // player cannot enter a tile under an enemy.
                        bool checker = true;
                        foreach (Enemy enemy in enemyList)
                        {
                            if (tileList[i] == enemy.getCurrentTile())
                            {
                                checker = false;
                            }
                        }
                        if (checker)
                        {
                            player.setTile(tileList[i], tileList[i].getPlayerLocation(), enemyList);
                            if (player.getCurrentTile().getTileType() != 1)
                            {
                                // Unlike the mode without enemies, the count is not capped at the
                                // goal here.
                                meterLength += 360 / maxMeterLength;
                                meterLengthNum++;
                                nextBackgroundColor();
                            }
                            player.getLastTile().increaseClicks();
                            if (player.getLastTile().getNumClicks() >= 3)
                            {
                                flake.makeFlakes(player.getLastTile().getLocation());
                                // Before the broken tile is unlinked, links between it and the
                                // tile of any neighbouring enemy are removed in both directions.
                                // The loop after that removes it from every remaining neighbour's
                                // list.
                                foreach (Enemy enemy in enemyList)
                                {
                                    if (player.getLastTile().checkIfNeighbor(enemy.getCurrentTile()))
                                    {
                                        player.getLastTile().removeNeighbor(enemy.getCurrentTile());
                                        enemy.getCurrentTile().removeNeighbor(player.getLastTile());
                                    }
                                }
                                foreach (Tile neighbor in player.getLastTile().getNeighbors())
                                {
                                    neighbor.removeNeighbor(player.getLastTile());
                                }
                                tileBreakSoundInstance.Play();
                                tileList.Remove(player.getLastTile());
                            }
                            // After the player moves, each enemy updates its location from the
                            // player's new tile and the current tile list.
                            foreach (Enemy enemy in enemyList)
                            {
                                enemy.updateLocation(player.getCurrentTile(), tileList);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles two-player turns. The player moves as in updatePlayerWithEnemies, but enemies do
        /// not move on their own; a tap instead moves the active enemy. Update passes the turns
        /// using playerHasMoved and currentEnemyHasMoved, and a tap is handled only when both the
        /// player and the current enemy have finished moving.
        /// </summary>
        public void updateMultiplayer(Vector2 touchPosition)
        {
            if (player.checkIfReady() && enemyList[currentPlayableEnemy].checkIfReady())
            {
                //if player is active
                if (player.isActive())
                {
                    //set iterator
                    currentPlayableEnemy = 0;
                    // With the player active, the turn index is back at 0, so enemy 0 moves next.
                    for (int i = 0; i < tileList.Count(); i++)
                    {
                        if (tileList[i].clicked(new Rectangle((int)touchPosition.X, (int)touchPosition.Y, 1, 1)) && player.getCurrentTile() != tileList[i] &&
                            player.getCurrentTile().checkIfNeighbor(tileList[i]) && tileList[i].checkIfNeighbor(player.getCurrentTile()))
                        {
                            bool checker = true;
                            foreach (Enemy enemy in enemyList)
                            {
                                if (tileList[i] == enemy.getCurrentTile())
                                {
                                    checker = false;
                                }
                            }
                            if (checker)
                            {
                                player.setTile(tileList[i], tileList[i].getPlayerLocation(), enemyList);
                                if (player.getCurrentTile().getTileType() != 1)
                                {
                                    meterLength += 360 / maxMeterLength;
                                    meterLengthNum++;
                                    nextBackgroundColor();
                                }

                                player.getLastTile().increaseClicks();

                                if (player.getLastTile().getNumClicks() >= 3)
                                {
                                    flake.makeFlakes(player.getLastTile().getLocation());
                                    foreach (Enemy enemy in enemyList)
                                    {
                                        if (player.getLastTile().checkIfNeighbor(enemy.getCurrentTile()))
                                        {
                                            player.getLastTile().removeNeighbor(enemy.getCurrentTile());
                                            enemy.getCurrentTile().removeNeighbor(player.getLastTile());
                                        }
                                    }
                                    foreach (Tile neighbor in player.getLastTile().getNeighbors())
                                    {
                                        neighbor.removeNeighbor(player.getLastTile());
                                    }
                                    tileBreakSoundInstance.Play();
                                    tileList.Remove(player.getLastTile());
                                }
                                // Marks the move so that Update, once the player is ready again,
                                // deactivates the player and activates enemy 0.
                                playerHasMoved = true;
                            }
                        }
                    }
                }

                //if enemy is active
                else if (enemyList[currentPlayableEnemy].isActive())
                {
                    // On an enemy's turn, the tapped tile must be a mutual neighbour of that
                    // enemy's tile. The enemy enters it whether or not the player or another enemy
                    // stands there, and nothing is counted or broken.
                    for (int i = 0; i < tileList.Count(); i++)
                    {
                        //maximum values to make sure invalid taps aren't parsed
                        if (tileList[i].clicked(new Rectangle((int)touchPosition.X, (int)touchPosition.Y, 1, 1)) && enemyList[currentPlayableEnemy].getCurrentTile() != tileList[i] &&
                            enemyList[currentPlayableEnemy].getCurrentTile().checkIfNeighbor(tileList[i]) && tileList[i].checkIfNeighbor(enemyList[currentPlayableEnemy].getCurrentTile()))
                        {
                            enemyList[currentPlayableEnemy].setTile(tileList[i], tileList[i].getPlayerLocation());
                            // Update ends this enemy's turn once it has finished moving.
                            currentEnemyHasMoved = true;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Builds the board for mapNumber from scratch and leaves it ready to play, with the
		/// fade-in started. It resets effects and sounds, discards the old tiles and enemies, and
		/// creates a new Player. It then builds and links tiles from the grid, places the pieces,
		/// sets the goal, colours, speed and turn state, and marks breaking tiles. retryMap reloads
		/// the current map through it, and Update calls it with the next index.
		/// </summary>
		public void LoadMap(int mapNumber)
		{
            //Important resets unique to each map
            flake.reset();
            rocks.reset();

            //stop sounds
            loseInstance.Stop();
            // The music restarts at volume 0.8 on every load, retries included.
            backgroundMusicInstance.Volume = .8f;
            backgroundMusicInstance.Play();

            //These just set them blank so they can be set to a new map
            foreach (Tile tile in tileList)
            {
                // Each tile releases its sound effect before the list is cleared.
                tile.deleteSoundEffect();
            }
            tileList.Clear();
            enemyList.Clear();
            tileList = new List<Tile>();
            enemyList = new List<Enemy>();
            System.GC.Collect();

            //Since we're dealing with the physical bar here, we need to reset this in order for it to fill back up
            meterLength = 0;

            //This is so the playe has a texture!
            player = new Player(Game.Content.Load<Texture2D>("images\\player2"));
			 
            //Case of finishing a map already
            if (currentMap == maps.getNumberOfMaps())
            {
                // If currentMap already equals the map count, the game switches to state 1, but
                // loading still goes on with mapNumber below.
                backgroundMusicInstance.Stop();
                ((Game1)Game).changeState(1);
            }
            currentMap = mapNumber;

            int trueIndex;

			// The map is a flat array of 50 codes read row by row: five rows (y 1–5) of ten
			// columns (x 1–10).
			int[] map = maps.getMap(mapNumber);
			int listIndex = 0;

			for (int y = 1; y < 6; y++)
			{
				for (int x = 1; x < 11; listIndex++, x++)
				{
					// Cells are 66 pixels apart, shifted by 20: cell x=1, y=1 sits at (46,46) and
					// cell x=10, y=5 at (640,310).
					Vector2 location = new Vector2(x * 66 - 20, y * 66 - 20);
					// Codes 1 to 12 each pick a tile type, a texture and an offset point for the
					// Tile. Any other code, such as 0, leaves the cell empty and adds nothing to
					// tileList.
					if (map[listIndex] == 1)
					{
						Tile tile = new Tile( 1, location, Game.Content.Load<Texture2D>("images\\bridge"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 2)
					{
						Tile tile = new Tile( 2, location, Game.Content.Load<Texture2D>("images\\down_right"), player, new Point(8,8));
						tileList.Add(tile);
					}
					if (map[listIndex] == 3)
					{
						Tile tile = new Tile( 3, location, Game.Content.Load<Texture2D>("images\\down_left"), player, new Point(-5,5));
						tileList.Add(tile);
					}
					if (map[listIndex] == 4)
					{
						Tile tile = new Tile( 4, location, Game.Content.Load<Texture2D>("images\\down_t"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 5)
					{
						Tile tile = new Tile( 5, location, Game.Content.Load<Texture2D>("images\\up_left"), player, new Point(-5,-5));
						tileList.Add(tile);
					}
					if (map[listIndex] == 6)
					{
						Tile tile = new Tile( 6, location, Game.Content.Load<Texture2D>("images\\up_right"), player, new Point(5,-5));
						tileList.Add(tile);
					}
					if (map[listIndex] == 7)
					{
						Tile tile = new Tile( 7, location, Game.Content.Load<Texture2D>("images\\up_t"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 8)
					{
						Tile tile = new Tile( 8, location, Game.Content.Load<Texture2D>("images\\right_t"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 9)
					{
						Tile tile = new Tile( 9, location, Game.Content.Load<Texture2D>("images\\left_t"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 10)
					{
						Tile tile = new Tile( 10, location, Game.Content.Load<Texture2D>("images\\horizontal"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 11)
					{
						Tile tile = new Tile( 11, location, Game.Content.Load<Texture2D>("images\\vertical"), player, new Point(0,0));
						tileList.Add(tile);
					}
					if (map[listIndex] == 12)
					{
						Tile tile = new Tile( 12, location, Game.Content.Load<Texture2D>("images\\breakablebridge"), player, new Point(0,0));
						tileList.Add(tile);
					}
				}
			}

            //Add closest neighbors to the tiles
			foreach (Tile tile in tileList)
			{
				// Every tile gets its neighbour candidates here, and finalizeNeighbors prunes them
				// in a separate pass only after every tile has been given its candidates.
				tile.addNeighbors(tileList);

				//if the sound isn't set for this tile, set it by the tile type
				if (!tile.soundIsSet())
				{
					// A tile with no sound yet gets a shared movement sound: the bridge instance
					// for type 1 and the breakable one for every other type.
					if (tile.getTileType() == 1)
					{
						tile.setSound(tileMoveBridgeInstance);
					}
					else 
					{
						tile.setSound(tileMoveBreakableInstance);
					}
				}
			}

            //Remove incorrect neighbors from the tiles
			foreach (Tile tile in tileList)
			{
				tile.finalizeNeighbors(tileList);
			}

            //Important part  
            //The map is dependant on this player's starting position, enemy location, goal and if the map is moving bridges
            int startingLocation = maps.getOtherInformation(mapNumber)[0];
            // getOtherInformation(mapNumber)[0] is an index into tileList, not into the grid.
            player.setFirstTile(tileList[startingLocation], tileList[startingLocation].getPlayerLocation());

            // Enemy data comes as pairs of tileList indices, one pair per enemy; an empty array
            // leaves the map without enemies.
            if (maps.getEnemyLocations(mapNumber).Count() > 0)
            {
                enemyExists = true;

                for (int i = 0; i < maps.getEnemyLocations(mapNumber).Count(); i += 2)
                {
                    enemyList.Add(new Enemy(Game.Content.Load<Texture2D>("images\\enemy")));
                }

                Random rand = new Random();
                int enemyListIterator = 0;
                foreach (Enemy enemy in enemyList)
                {
                    // Each enemy starts on one of its two candidates at random, since rand.Next(2)
                    // is 0 or 1. Data {5,7,20,22} gives two enemies, the first on tile 5 or 7 and
                    // the second on tile 20 or 22. A new Random is created on every load.
                    trueIndex = rand.Next(2);
                    trueIndex = maps.getEnemyLocations(mapNumber)[trueIndex + 2 * enemyListIterator];

                    enemy.setFirstTile(tileList[trueIndex], tileList[trueIndex].getPlayerLocation());
                    enemyListIterator++;
                }
                // The player receives the enemy list only on maps that have enemies.
                player.setEnemies(enemyList);
            }

            else 
            {
                enemyExists = false;
            }

            player.getCurrentTile().decreaseClicks();

            // In multiplayer the goal is cut by a third, so a map goal of 30 becomes 20.
            if (multiplayer)
            {
                //Make maxmeterlength so you can tie easier
                maxMeterLength = (maps.getOtherInformation(mapNumber)[1] - (maps.getOtherInformation(mapNumber)[1] / 3));
            }
            else 
            {
                maxMeterLength = maps.getOtherInformation(mapNumber)[1];
            }

            // The move count restarts at zero, matching the meter height reset earlier in the
            // load.
            meterLengthNum = 0;

            // mapNumber % 3 picks one of three colour schemes for the tiles and the meter, so maps
            // 0, 3 and 6 share one look; map 4 gives 1, a turquoise meter.
            int meterBarIterator = mapNumber % 3;
            foreach (Tile tile in tileList)
            {
                tile.setColor(meterBarIterator);
            }

            setMeterColor(meterBarIterator);
            
            player.setSpeed(movementSpeed);
            foreach (Enemy enemy in enemyList)
            {
                enemy.setSpeed(movementSpeed);
            }


            //In multiplayer the player moves first and the enemies wait for their turn
            if (multiplayer)
            {
                // In multiplayer the player moves first: the player is activated, and every enemy
                // is deactivated and marked as multiplayer.
                player.activate(enemyList);
                foreach (Enemy enemy in enemyList)
                {
                    enemy.deactivate();
                    enemy.setIsMultiplayer(true);
                }
                player.setIsMultiplayer(true);
                currentPlayableEnemy = 0;
            }

            //Set the tiles that need to disappear (Called tilesBreaking)
			int numTilesBreaking = maps.getTilesBreaking(currentMap).Count();
			// Breaking tiles are given as tileList indices. Each index that matches a tile calls
			// setBreaking on it, and an index that is negative or not below the tile count matches
			// nothing and is ignored.
			int[] tilesBreaking = maps.getTilesBreaking(currentMap);
			for (int i = 0; i < numTilesBreaking; i++)
            {
                for (int k = 0; k < tileList.Count(); k++)
                {
                    if (k == tilesBreaking[i])
                    {
                        tileList[k].setBreaking();
                    }
                }
			}

            //Now that it's done, let the player and the enemies know that they're ready to go
            finishMapLoading();

            // finishMapLoading sets fadeValue to 0.99 with fadeOut false, so the overlay fades in.
            // isFading is cleared here, but Update sets it again when the load came from a fade.
            isFading = false;
		}

        /// <summary>
        /// Starts the fade to black from 0.01, just above 0, because the fade step in Update skips
        /// a value of exactly 0.
        /// </summary>
        public void prepMapLoading() 
        {
            fadeOut = true;
            fadeValue = 0.01f;
        }

        /// <summary>
        /// Starts the fade-in from 0.99, just below 1, because the fade step also skips exactly 1.
        /// </summary>
        public void finishMapLoading() 
        {
            fadeOut = false;
            fadeValue = 0.99f;
        }

        /// <summary>
        /// Reloads the current map from its data, rebuilding the tiles, the enemies and the player.
        /// </summary>
        public void retryMap() 
        {
            LoadMap(currentMap);
        }

        public void setOneMapOnly(bool oneMapSet) 
        {
            oneMapOnly = oneMapSet;
        }

        /// <summary>
        /// Moves the background tint one step; both the 100 ms timer and every counted move call
        /// it. From the start value 200, red and green rise by 5 to 255 after 11 steps, then fall
        /// by 5 to 100 after 31 more, and the cycle repeats.
        /// </summary>
        public void nextBackgroundColor() 
        {
            //Case of increasingColor
            if (increaseColor)
            {
                backgroundColorR += 5;
                backgroundColorG += 5;
                if (backgroundColorR >= 255) 
                {
                    increaseColor = false;
                }
            }
            else 
            {
                backgroundColorR -= 5;
                backgroundColorG -= 5;
                if (backgroundColorR <= 100) 
                {
                    increaseColor = true;
                }
            }
        }

        //Helper method when you want to exit out of the game completely so there's no future sound playing
        public void endMusic()
        {
            // Stops every sound instance this class owns, plus each tile's sound, so nothing keeps
            // playing after the game is left.
            backgroundMusicInstance.Stop();
            tileBreakSoundInstance.Stop();
            finishLevelInstance.Stop();
            loseInstance.Stop();
            foreach (Tile tile in tileList)
            {
                tile.endSound();
            }
        }

        /// <summary>
        /// Draws the tinted background with the ingameBackground2 layer into the caller's batch,
        /// using the same depths as Draw, which uses ingameBackground234 instead.
        /// </summary>
        public void drawBackground(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(ingameBackground, new Vector2(0, 0), new Rectangle(0, 0, 800, 480), new Color(backgroundColorR, backgroundColorG, backgroundColorB), 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9f);
            spriteBatch.Draw(ingameBackground2, new Vector2(0, 0), new Rectangle(0, 0, 800, 480), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.8f);
        }

        /// <summary>
        /// 0 gives white, 1 turquoise, and any other value deep sky blue; LoadMap passes mapNumber
        /// % 3.
        /// </summary>
        public void setMeterColor(int color)
        {

            if (color == 0)
            {
                meterColor = Color.White;
            }
            else if (color == 1)
            {
                meterColor = Color.Turquoise;
            }
            else
            {
                meterColor = Color.DeepSkyBlue;
            }
        }

        public void setMultiplayer(bool multiplayerset) 
        {
            multiplayer = multiplayerset;
        }

        /// <summary>
        /// Returns the map's enemy data directly: the same pairs of tileList indices that LoadMap
        /// reads.
        /// </summary>
        public int[] getEnemyInformation(int mapNum) 
        {
            return maps.getEnemyLocations(mapNum);
        }

        public void setSpeed(bool speed) 
        {
            movementSpeed = speed;
        }

        /// <summary>
        /// Gameplay updates are frozen while this returns true.
        /// </summary>
        public bool checkIfFading() 
        {
            return isFading;
        }

        internal void stopBackgroundMusic()
        {
            backgroundMusicInstance.Stop();
        }

        internal void pauseBackgroundMusic()
        {
            backgroundMusicInstance.Pause();
        }

        internal void startBackgroundMusic()
        {
            backgroundMusicInstance.Play();
        }

        public void setDrawMenu(bool DrawMenu) 
        {
            drawMenu = DrawMenu;
        }

        public void setScreenLocked(bool locked) 
        {
            screenLocked = locked;
        }

        /// <summary>
        /// Trial mode is stored here and also forwarded to Maps.
        /// </summary>
        public void setIsTrial(bool trial) 
        {
            isTrial = trial;
            maps.setIsTrial(trial);
        }

        public Player getPlayer() 
        {
            return player;
        }

        /// <summary>
        /// Returns the first enemy that reports being active, else enemyList[0]. On a map without
        /// enemies the list is empty, and that indexer throws an ArgumentOutOfRangeException.
        /// </summary>
        public Enemy getActiveEnemy() 
        {
            foreach (Enemy enemy in enemyList)
            {
                if(enemy.isActive())
                {
                    return enemy;
                }
            }
            return enemyList[0];
        }
	}
}
