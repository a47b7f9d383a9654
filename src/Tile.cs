/*
 * Models one square on a grid board with up to four open sides, chosen by tileType. addNeighbors
 * links each tile to the adjacent tiles on its open sides. finalizeNeighbors must run after every
 * tile has done so, because it keeps only links that the other tile also holds. The tile draws one
 * 60-pixel frame from a four-frame strip scaled to 66 pixels, the same step used for grid
 * adjacency and click hits. update animates a blue-channel pulse while scaling is on. Other
 * classes use the marked, next-enemy, parent and distance fields as scratch state, and reset
 * clears the first two.
 */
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

namespace Brittle2
{
    class Tile
    {
        Player player; //the player who owns this board
        int tileType;
        int numClicks;
        Vector2 location;
        Vector2 locationHolder;
        Texture2D image;
        Point frame = new Point(0,0);
        Point offset;
        bool soundSet;
        bool marked;
        bool isNextEnemyTile;
        float scale = 1.0f;
        /// <summary>
        /// scaleUPDOWN is the pulse state: 0 means the shade rises, 1 means it falls, and 3 means
        /// the tile is shown steady in defaultTileShade. It starts at 3.
        /// </summary>
        int scaleUPDOWN = 3;
        List<Tile> neighborList = new List<Tile>();
        Tile parent;
        int distanceFromSource;

        Color tileShade = Color.White;
        /// <summary>
        /// shadeLevel is the blue channel of the pulse colour, kept between 100 and 200.
        /// </summary>
        int shadeLevel = 150;
        Color defaultTileShade = Color.White;

        //neighbors that exist in the tileType
        bool nUp;
        bool nDown;
        bool nLeft;
        bool nRight;

        SoundEffect sound;
        SoundEffectInstance soundEffectInstance;

        int maxDifferenceGameTimeColorSwitch = 60;
        int lastGameTimeColorSwitch;

        public Tile(int tileType, Vector2 location, Texture2D image, Player player, Point offset)
        {
            this.tileType = tileType;
            this.location = location;
            this.locationHolder = location;
            this.player = player;
            this.image = image;
            this.offset = offset;
        }

        ~Tile()
        {

        }


        public void draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Frame X picks a 60x60 cell. Scale stays 1.0 inside this class, so the 1.1 factor
            // gives a 66-pixel tile.
            spriteBatch.Draw(image, location, new Rectangle(frame.X * 60, frame.Y * 60, 60, 60), tileShade, 0f, new Vector2(0, 0), (scale * 1.1f), SpriteEffects.None, 0.7f);
        }

        public void update(GameTime gameTime)
        {
            lastGameTimeColorSwitch += gameTime.ElapsedGameTime.Milliseconds;

            if (lastGameTimeColorSwitch >= maxDifferenceGameTimeColorSwitch)
            {
                lastGameTimeColorSwitch = 0;

                // Every 60 ms the blue channel moves by 5. Starting from 150 after beginScaling,
                // it falls to 100 in 10 steps and then swings 100 to 200 and back, 20 steps each
                // way.
                if (scaleUPDOWN == 0)
                {
                    shadeLevel += 5;
                    tileShade = new Color(150, 150, shadeLevel);
                    if (shadeLevel >= 200)
                    {
                        scaleUPDOWN = 1;
                    }
                }
                else if (scaleUPDOWN == 1)
                {
                    shadeLevel -= 5;
                    tileShade = new Color(150, 150, shadeLevel);
                    if (shadeLevel <= 100)
                    {
                        scaleUPDOWN = 0;
                    }
                }
                else if (scaleUPDOWN == 3)
                {
                    // Steady state reapplies defaultTileShade each tick, so a setColor change
                    // shows up on the next tick.
                    tileShade = defaultTileShade;
                    shadeLevel = 150;
                }
            }
        }

        public int getTileType()
        {
            return tileType;
        }

        public bool clicked(Rectangle clickRectangle)
        {
            Rectangle tileRectangle = new Rectangle((int)location.X, (int)location.Y, 66, 66);
            // Rectangle.Contains(Rectangle) is true only when the whole click rectangle lies
            // inside the 66x66 tile.
            if (tileRectangle.Contains(clickRectangle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void nextImage()
        {
            // Frames run 0 to 3 and wrap from 3 back to 0. A type 1 tile never advances, so it
            // stays on frame 0.
            if (frame.X != 3)
            {
                if (tileType != 1)
                    frame.X+=1;
            }
            else
            {
                frame.X = 0;
            }
        }

        public void increaseClicks()
        {
            if (tileType != 1)
            {
                numClicks++;
            }
        }

        public Vector2 getLocation()
        {
            return location;
        }

        public Vector2 getPlayerLocation()
        {
            return new Vector2(location.X + offset.X, location.Y + offset.Y);
        }

        public int getNumClicks()
        {
            return numClicks;
        }

        public void addNeighbors(List<Tile> tiles)
        {
            // Sets which sides are open. Types 1 and 12 open all four sides. A value outside 1 to
            // 12 opens none, so the tile gets no neighbors.
            switch (tileType)
            {
                case 1: //X
                    nUp = true; nDown = true; nLeft = true; nRight = true;
                    break;
                case 2: //LshapeDR
                    nDown = true; nRight = true;
                    break;
                case 3: //LshapeDL
                    nDown = true; nLeft = true;
                    break;
                case 4: //TDrLr
                    nLeft = true; nDown = true; nRight = true;
                    break;
                case 5: //LshapeLU
                    nUp = true; nLeft = true;
                    break;
                case 6: //LshapeRU
                    nUp = true; nRight = true;
                    break;
                case 7: //TUrLr
                    nUp = true; nLeft = true; nRight = true;
                    break;
                case 8: //TUd_Rr
                    nUp = true; nDown = true; nRight = true;
                    break;
                case 9: //TUd_Ll
                    nUp = true; nDown = true; nLeft = true;
                    break;
                case 10: //RsLs
                    nLeft = true; nRight = true;
                    break;
                case 11: //UsDs
                    nUp = true; nDown = true;
                    break;
                case 12: //Pshape
                    nUp = true; nDown = true; nLeft = true; nRight = true;
                    break;

            }

            foreach (Tile t in tiles)
            {
                // A neighbor must be exactly one 66-pixel step away on one axis, level on the
                // other axis, and on a side this tile has open.
                if (t.location.X == location.X - 66 && t.location.Y == location.Y && nLeft)
                {
                    neighborList.Add(t);
                }
                else if (t.location.X == location.X + 66 && t.location.Y == location.Y && nRight)
                {
                    neighborList.Add(t);
                }
                else if (t.location.Y == location.Y - 66 && t.location.X == location.X && nUp)
                {
                    neighborList.Add(t);
                }
                else if (t.location.Y == location.Y + 66 && t.location.X == location.X && nDown)
                {
                    neighborList.Add(t);
                }
            }
        }

        public void finalizeNeighbors(List<Tile> tiles)
        {
            foreach(Tile t in tiles)
            {
                // Drops any link the other tile does not return. A tile open to the left next to
                // one closed on its right ends up unlinked from it.
                if (t.checkIfNeighbor(this) == false)
                {
                    neighborList.Remove(t);
                }
            }
        }

        public bool checkIfNeighbor(Tile t)
        {
            foreach (Tile x in neighborList)
            {
                if (x == t)
                {
                    return true;
                }
            }
            return false;
        }

        public List<Tile> getNeighbors()
        {
            return neighborList;
        }

        public void removeNeighbor(Tile t)
        {
            neighborList.Remove(t);
        }

        public void setParentTile(Tile parent)
        {
            this.parent = parent;
        }

        public Tile getParentTile()
        {
            return parent;
        }

        public void setDistanceFromSource(int i)
        {
            distanceFromSource = i;
        }

        public int getDistanceFromSource()
        {
            return distanceFromSource;
        }

        public void setMarked()
        {
            marked = true;
        }

        /// <summary>
        /// Clears only the search flags. parent and distanceFromSource are left as they are.
        /// </summary>
        public void reset()
        {
            marked = false;
            isNextEnemyTile = false;
        }

        public bool isMarked()
        {
            return marked;
        }

        public bool checkIsNextEnemyTile()
        {
            return isNextEnemyTile;
        }

        public void setIsNextEnemyTile()
        {
            isNextEnemyTile = true;
        }

        public void beginScaling()
        {
            scaleUPDOWN = 1;
        }

        public void endScaling()
        {
            scaleUPDOWN = 3;
        }

        /// <summary>
        /// True while the pulse is running in either direction.
        /// </summary>
        public bool isScaling()
        {
            if (scaleUPDOWN == 1 || scaleUPDOWN == 0)
                return true;
            else
                return false;
        }

        public void decreaseClicks()
        {
            numClicks--;
        }

        public void lastImage()
        {
            // Steps the frame back one, never below 0, and never for a type 1 tile.
            if (frame.X != 0 && tileType != 1)
                frame.X -= 1;
        }

        public void setSound(SoundEffect sound)
        {
            this.sound = sound;
            // The instance is created only on the first call. Later calls replace the stored sound
            // but keep playing the original instance.
            if (soundEffectInstance == null)
            {
                soundEffectInstance = sound.CreateInstance();
                soundSet = true;
            }
        }
        public void setSound(SoundEffectInstance instance)
        {
            // Stores a given instance directly without setting soundSet, so soundIsSet can stay
            // false after this call.
            this.soundEffectInstance = instance;
        }

        public void playSound()
        {
            if(soundEffectInstance != null)
             soundEffectInstance.Play();
        }

        public void endSound()
        {
            // endSound needs an instance to be present. playSound checks for null, and this does
            // not.
            soundEffectInstance.Stop();
        }

        public bool soundIsSet()
        {
            return soundSet;
        }

        public void deleteSoundEffect()
        {
            soundEffectInstance = null;
        }
    
        public void setColor(int color_value)
        {
            // A type 1 tile keeps its white default. For other tiles, 0 means white, 1 means
            // turquoise, and any other value means deep sky blue.
            if(tileType != 1)
            {
            if (color_value == 0)
            {
                defaultTileShade = Color.White;
            }
            else if (color_value == 1)
            {
                defaultTileShade = Color.Turquoise;
            }
            else
            {
                defaultTileShade = Color.DeepSkyBlue;
            }
            }
        }

        public void setBreaking()
        {
            // Adds two clicks and advances two frames at once. For a type 1 tile neither changes.
            increaseClicks();
            increaseClicks();
            nextImage();
            nextImage();

        }
    }
}
