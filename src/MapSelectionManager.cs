/*
 * Runs the map-selection screen as a drawable game component. LoadContent builds a master list of
 * 36 numbered, named map tiles, and unlockMaps copies a leading run of it into mapList. Only
 * mapList is updated, drawn, scrolled and clicked, so a map's index there equals its number, and
 * in trial mode only its first five entries are drawn and selectable. Clicks and the parameterless
 * setters toggle three options (one map, multiplayer, speed), keep local flags and colours, and
 * pass each change to Game1. Clicking a selectable tile plays a sound and starts that map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brittle2
{
    class MapSelectionManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Vector2 downButtonLocation = new Vector2(250,260);
        Vector2 upButtonLocation = new Vector2(250,20);
        /// <summary>
        /// Anchor for the option panel: labels, backgrounds and hit rectangles are all placed
        /// relative to it.
        /// </summary>
        Vector2 oneMapSelectionLocation = new Vector2(520, 35);
        /// <summary>
        /// Unlocked maps, always a leading run of mapMasterList in the same order.
        /// </summary>
        List<MapSelectionTile> mapList = new List<MapSelectionTile>();
        List<MapSelectionTile> mapMasterList = new List<MapSelectionTile>();//masterlist containing all maps
        SpriteFont font;
        bool onlyUseOneMap;
        /// <summary>
        /// Red marks an option as off, LimeGreen as on.
        /// </summary>
        Color onlyUseOneMapColor = Color.Red;
        bool multiplayer;
        Color multiplayerColor = Color.Red;
        Texture2D background;
        Texture2D background2;
        Texture2D background3;
        /// <summary>
        /// While true, drawing and map clicks cover only the first five unlocked maps.
        /// </summary>
        bool isTrial=true;
        bool speed;
        Color speedColor = Color.Red;
        /// <summary>
        /// Label drawn in the speed panel; its measured width also sizes that panel and its hit
        /// area.
        /// </summary>
        string movementSpeed = "Speed: Slow";

        public MapSelectionManager(Game1 game1) :base(game1)
        {
        }

        public override void Initialize()
        {
            // Loaded before base.Initialize, because the base call runs LoadContent, and addTile
            // passes font to every tile.
            font = Game.Content.Load<SpriteFont>(@"fonts\Score");

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            background = Game.Content.Load<Texture2D>(@"images\ingamebackground24");
            background2 = Game.Content.Load<Texture2D>(@"images\mapSelectTile");
            background3 = Game.Content.Load<Texture2D>(@"images\mapSelectTileBackground");

            // Numbers 0 to 35 go in, in order, so each tile's master-list index equals its number;
            // background2 and background3 are loaded just above because addTile uses them.
            addTile(0, "first steps");
            addTile(1, "what's that");
            addTile(2, "a trick");
            addTile(3, "creeeak");
            addTile(4, "another one");
            addTile(5, "multiplying");
            addTile(6, "a trick mk2");
            addTile(7, "stairway");
            addTile(8, "wind-up");
            addTile(9, "pyramid scheme");
            addTile(10, "square");
            addTile(11, "avoidance");
            addTile(12, "enemies");
            addTile(13, "trapping");
            addTile(14, "ramping up");
            addTile(15, "all gone");
            addTile(16, "opposites");
            addTile(17, "enemies mk2");
            addTile(18, "predestruction");
            addTile(19, "trapping mk2");
            addTile(20, "following");
            addTile(21, "almost all goes");
            addTile(22, "more avoidance");
            addTile(23, "crown...ish");
            addTile(24, "storm the crown");
            addTile(25, "connections");
            addTile(26, "take sides");
            addTile(27, "corral");
            addTile(28, "hi-lo");
            addTile(29, "almost broken");
            addTile(30, "trapping mk3");
            addTile(31, "figure it out");
            addTile(32, "morer avoidance");
            addTile(33, "run around");
            addTile(34, "a trick mk3");
            addTile(35, "fin");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // i tracks the tile's position, which equals the map number passed to
            // getEnemyInformation.
            int i = 0;
            foreach (MapSelectionTile tile in mapList)
            {
                // The colour flag is cleared every frame, then set again in multiplayer for maps
                // whose enemy information is empty; selectMap blocks those same maps from
                // starting.
                mapList[i].setColor(false);
                if (multiplayer &&
                    ((Game1)Game).getEnemyInformation(i).Count() == 0)
                {
                    mapList[i].setColor(true);
                }
                tile.update(gameTime);
                i++;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            //only draw part of the masterlist
            if (!isTrial)
            {
                foreach (MapSelectionTile tile in mapList)
                {
                    tile.draw(gameTime, spriteBatch);
                }
            }
            else
            {
                // The Count check covers lists shorter than five.
                for (int i = 0; i < mapList.Count && i<5; i++)
                {
                    mapList[i].draw(gameTime, spriteBatch);
                }
            }

            // Background for the one-map option: a 242×36 slice of the background texture, 10 px
            // left of and 4 px above the label, at depth .9.
            spriteBatch.Draw(background, new Vector2((int)oneMapSelectionLocation.X - 10, (int)oneMapSelectionLocation.Y - 4),
                new Rectangle(0, 0, 242, 36), Color.White, 0,
                Vector2.Zero, 1f, SpriteEffects.None, .9f);
            spriteBatch.DrawString(font, "Play only one map", oneMapSelectionLocation, new Color(2, 112, 0));
            // The indicator sits 10 px right of the measured label and is tinted with the option's
            // on/off colour.
            drawImage("onlythismapselection", new Vector2(oneMapSelectionLocation.X + (int)font.MeasureString("Play only one map").X + 10, oneMapSelectionLocation.Y + 2), onlyUseOneMapColor);

            drawImage("backtext", new Vector2(540, 410));

            // Panel width follows the current speed label, measured width plus 16.
            spriteBatch.Draw(background, new Vector2((int)oneMapSelectionLocation.X - 10, (int)oneMapSelectionLocation.Y + 65),
                new Rectangle(0, 0, (int)font.MeasureString(movementSpeed).X + 16, 36), Color.White, 0,
                Vector2.Zero, 1f, SpriteEffects.None, .9f);
            spriteBatch.DrawString(font, movementSpeed, new Vector2((int)oneMapSelectionLocation.X, (int)oneMapSelectionLocation.Y + 68), new Color(2, 112, 0));

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public void selectMap(Vector2 location)
        {
            // The click becomes a 1×1 rectangle and is tested against the option areas in order
            // (one map, multiplayer, speed), so where areas overlap the earlier one wins; anything
            // else is checked against the map tiles.
            Rectangle mouse = new Rectangle((int)location.X, (int)location.Y,1,1);
            Rectangle oneMap = new Rectangle((int)oneMapSelectionLocation.X - 3, (int)oneMapSelectionLocation.Y - 3, 236, 30);
            Rectangle multiplay = new Rectangle((int)oneMapSelectionLocation.X - 3, (int)oneMapSelectionLocation.Y + 37, 236, 30);
            Rectangle speedy = new Rectangle((int)oneMapSelectionLocation.X - 3, (int)oneMapSelectionLocation.Y + 65, (int)font.MeasureString(movementSpeed).X + 20, 30);
            if (oneMap.Contains(mouse))//toggles options
            {
                // The one-map option cannot be toggled while multiplayer is on.
                if (!multiplayer)
                {
                    if (!onlyUseOneMap)
                    {
                        onlyUseOneMap = true;
                        onlyUseOneMapColor = Color.LimeGreen;
                        ((Game1)Game).setOneMapOnly(true);
                    }
                    else
                    {
                        onlyUseOneMap = false;
                        onlyUseOneMapColor = Color.Red;
                        ((Game1)Game).setOneMapOnly(false);
                    }
                }
            }
            else if (multiplay.Contains(mouse))
            {
                // Switching multiplayer on also forces one-map play on; switching it off leaves
                // one-map play as it was.
                if (!multiplayer)
                {
                    multiplayer = true;
                    multiplayerColor = Color.LimeGreen;
                    onlyUseOneMap = true;
                    onlyUseOneMapColor = Color.LimeGreen;
                    ((Game1)Game).setMultiplayer(true);
                    ((Game1)Game).setOneMapOnly(true);
                }
                else
                {
                    multiplayer = false;
                    multiplayerColor = Color.Red;
                    ((Game1)Game).setMultiplayer(false);
                }
            }
            else if(speedy.Contains(mouse))
            {
                if (speed)
                {
                    movementSpeed = "Speed: Slow";
                    speed = false;
                }
                else
                {
                    movementSpeed = "Speed: Fast";
                    speed = true;
                }
                ((Game1)Game).setSpeed(speed);
            }
            else
            {
                int i = 0;
                if (!isTrial)
                {
                    foreach (MapSelectionTile tile in mapList)
                    {
                        // In multiplayer, only maps with at least one enemy-information entry can
                        // be started.
                        if (!multiplayer ||
                            ((Game1)Game).getEnemyInformation(i).Count() != 0)
                        {
                            if (tile.clicked(location))//if tile is clicked
                            {
                                ((Game1)Game).playSound(0);
                                ((Game1)Game).startMaps(tile.getNumber());//starts new map
                            }
                        }
                        i++;
                    }
                }
                else
                {
                    // Trial mode checks only the first five tiles, using the same multiplayer
                    // rule.
                    for (int y = 0; y < mapList.Count && y < 5; y++)
                    {
                        if (!multiplayer ||
                            ((Game1)Game).getEnemyInformation(y).Count() != 0)
                        {
                            if (mapList[y].clicked(location))//if tile is clicked
                            {
                                ((Game1)Game).playSound(0);
                                ((Game1)Game).startMaps(mapList[y].getNumber());//starts new map
                            }
                        }
                    }
                }
            }
        }

        public void drawImage(String image, Vector2 location)
        {
            // Loads the named texture from images on each call; ContentManager hands back its
            // cached copy after the first load. Draws it whole, untinted, at depth 1.
            Texture2D texture = Game.Content.Load<Texture2D>("images\\" + image);
            spriteBatch.Draw(texture, location, new Rectangle(0, 0, texture.Width, texture.Height),
                Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
        }

        public void drawImage(String image, Vector2 location, Color color)
        {
            // Same as the overload above, tinted by color.
            Texture2D texture = Game.Content.Load<Texture2D>("images\\" + image);
            spriteBatch.Draw(texture, location, new Rectangle(0, 0, texture.Width, texture.Height),
                color, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
        }

        public void nextPage()
        {
            foreach (MapSelectionTile tile in mapList)
            {
                // Shifts every tile up by 360 pixels; lastPage moves them back by the same amount.
                tile.moveYLocation(-360);
            }
        }

        public void lastPage()
        {
            foreach (MapSelectionTile tile in mapList)
            {
                tile.moveYLocation(360);
            }
        }

        /// <summary>
        /// moves all tiles roughly the amount indicated by direction
        /// </summary>
        public void moveTiles(Vector2 direction)
        {
            //scrolling up on screen
            if (direction.Y < 0)
            {
                // Upward scrolling continues only while the last tile's lower edge, its Y plus 60,
                // is below Y 480.
                if (mapList[mapList.Count - 1].getYLocation() + 60 > 480)
                {
                    foreach (MapSelectionTile tile in mapList)
                    {
                        tile.moveYLocation(direction.Y);
                    }
                }
            }
            //scrolling down on screen
            else if (mapList[0].getYLocation() < 0)
            {
                // A downward or zero direction moves the tiles only while the first tile is above
                // 0.
                foreach (MapSelectionTile tile in mapList)
                {
                    tile.moveYLocation(direction.Y);
                }
            }
            //make sure scrolling is proper
            if (mapList[0].getYLocation() > 0)
            {
                // A first tile pushed below 0 is pulled back to exactly 0: from -20, a move of +50
                // leaves it at 30, and difference -30 returns it to 0. mapList must be non-empty
                // for these index reads.
                int difference =  -mapList[0].getYLocation();
                foreach (MapSelectionTile tile in mapList)
                {
                    tile.moveYLocation(difference);
                }
            }
        }


        public void resetTiles()
        {
            foreach (MapSelectionTile tile in mapList)
            {
                // Calls resetLocations on every unlocked tile.
                tile.resetLocations();
            }
        }

        public void setOneMapOnly(bool value)
        {
            // Sets the option directly rather than toggling it, under the same multiplayer lock as
            // a click.
            if (!multiplayer)
            {
                if (value)
                {
                    onlyUseOneMap = true;
                    onlyUseOneMapColor = Color.LimeGreen;
                    ((Game1)Game).setOneMapOnly(true);
                }
                else
                {
                    onlyUseOneMap = false;
                    onlyUseOneMapColor = Color.Red;
                    ((Game1)Game).setOneMapOnly(false);
                }
            }
        }

        public void setMultiplayer(bool value)
        {
            // Sets multiplayer directly; true also switches one-map play on, as a click does.
            if (value)
            {
                multiplayer = true;
                multiplayerColor = Color.LimeGreen;
                onlyUseOneMap = true;
                onlyUseOneMapColor = Color.LimeGreen;
                ((Game1)Game).setMultiplayer(true);
                ((Game1)Game).setOneMapOnly(true);
            }
            else
            {
                multiplayer = false;
                multiplayerColor = Color.Red;
                ((Game1)Game).setMultiplayer(false);
            }
        }

        public int getLastMapOpened()
        {
            // Equals the highest unlocked map number; -1 when nothing is unlocked.
            return mapList.Count-1;
        }

        public void unlockMaps(int highestMapNumber)
        {
            // Appends master entries from the current count up to highestMapNumber − 1 and never
            // removes any. With 3 unlocked, 6 adds maps 3, 4 and 5; a value above 36 stops at the
            // end of the master list, and a value at or below the count adds nothing.
            for (int i = mapList.Count; i < highestMapNumber; i++)
            {
                if (i >= mapMasterList.Count)
                {
                    return;
                }
                mapList.Add(mapMasterList[i]);
            }
        }

        public void addTile(int tileNum, String tileName)
        {
            // Needs font, background2 and background3 loaded first.
            mapMasterList.Add(new MapSelectionTile(tileNum, tileName, font, background2, background3));
        }

        public void setIsTrial(bool trial)
        {
            isTrial = trial;
        }

        public void setOneMap()
        {
            // Toggles exactly as a click on the one-map area does.
            if (!multiplayer)
            {
                if (!onlyUseOneMap)
                {
                    onlyUseOneMap = true;
                    onlyUseOneMapColor = Color.LimeGreen;
                    ((Game1)Game).setOneMapOnly(true);
                }
                else
                {
                    onlyUseOneMap = false;
                    onlyUseOneMapColor = Color.Red;
                    ((Game1)Game).setOneMapOnly(false);
                }
            }
        }

        public void setMultiplayer()
        {
            // Toggles exactly as a click on the multiplayer area does.
            if (!multiplayer)
            {
                multiplayer = true;
                multiplayerColor = Color.LimeGreen;
                onlyUseOneMap = true;
                onlyUseOneMapColor = Color.LimeGreen;
                ((Game1)Game).setMultiplayer(true);
                ((Game1)Game).setOneMapOnly(true);
            }
            else
            {
                multiplayer = false;
                multiplayerColor = Color.Red;
                ((Game1)Game).setMultiplayer(false);
            }
        }

        public void setSpeed()
        {
            // Toggles exactly as a click on the speed area does, passing the new value to Game1.
            if (speed)
            {
                movementSpeed = "Speed: Slow";
                speed = false;
            }
            else
            {
                movementSpeed = "Speed: Fast";
                speed = true;
            }
            ((Game1)Game).setSpeed(speed);
        }

        public Point setMapTile(Point point, bool up)
        {
            // Scrolls the unlocked list one 60-pixel row per call and plays sound 1 when it moves.
            // Moving up is skipped when point lies on the first tile. Moving down is skipped when
            // point lies on the last reachable tile: in trial mode that is index 4 if more than
            // four maps are unlocked, otherwise the last one. mapList must not be empty.
            if (isTrial)
            {
                if (up)
                {
                    if (!mapList[0].clicked(new Vector2(point.X, point.Y)))
                    {
                        foreach (MapSelectionTile tile in mapList)
                        {
                            tile.moveYLocation(60);//moves tiles
                        }
                        ((Game1)Game).playSound(1);
                    }
                }
                else
                {
                    if (mapList.Count > 4)
                    {
                        if (!mapList[4].clicked(new Vector2(point.X, point.Y)))//moves the columns down when scrolling down
                        {
                            foreach (MapSelectionTile tile in mapList)
                            {
                                tile.moveYLocation(-60);//moves tiles
                            }
                            ((Game1)Game).playSound(1);
                        }
                    }
                    else
                    {
                        if (!mapList[mapList.Count - 1].clicked(new Vector2(point.X, point.Y)))
                        {
                            foreach (MapSelectionTile tile in mapList)
                            {
                                tile.moveYLocation(-60);//moves tiles
                            }
                            ((Game1)Game).playSound(1);
                        }
                    }
                }
            }
            else
            {
                if (up)
                {
                    if (!mapList[0].clicked(new Vector2(point.X, point.Y)))
                    {
                        foreach (MapSelectionTile tile in mapList)
                        {
                            tile.moveYLocation(60);//moves tiles
                        }
                        ((Game1)Game).playSound(1);
                    }
                }
                else
                {
                        if (!mapList[mapList.Count - 1].clicked(new Vector2(point.X, point.Y)))//moves the columns down when scrolling down
                        {
                            foreach (MapSelectionTile tile in mapList)
                            {
                                tile.moveYLocation(-60);//moves tiles
                            }
                            ((Game1)Game).playSound(1);
                        }
                }
            }
           // point comes back unchanged.
           return point;
        }

        public void selectMap(Point point)
        {
            // Same tile rules as the tile branch of selectMap(Vector2), without the option areas.
            int i = 0;
            if (!isTrial)
            {
                foreach (MapSelectionTile tile in mapList)
                {
                    if (!multiplayer ||
                        ((Game1)Game).getEnemyInformation(i).Count() != 0)
                    {
                        if (tile.clicked(new Vector2(point.X, point.Y)))//if tile is clicked
                        {
                            ((Game1)Game).playSound(0);
                            ((Game1)Game).startMaps(tile.getNumber());//starts new map
                        }
                    }
                    i++;
                }
            }
            else
            {
                for (int y = 0; y < mapList.Count && y < 5; y++)
                {
                    if (!multiplayer ||
                        ((Game1)Game).getEnemyInformation(y).Count() != 0)
                    {
                        if (mapList[y].clicked(new Vector2(point.X, point.Y)))//if tile is clicked
                        {
                            ((Game1)Game).playSound(0);
                            ((Game1)Game).startMaps(mapList[y].getNumber());//starts new map
                        }
                    }
                }
            }
        }
    

        public bool isMultiplayer()
        {
            return multiplayer;
        }
    }
}
