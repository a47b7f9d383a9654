/*
 * Moves and draws one enemy token across a grid of Tile objects. updateLocation chooses the next
 * tile, using a breadth-first search from the player's tile or a random neighbour. setTile then
 * records that tile and sets a pixel destination. update steps location toward the destination on
 * a fixed timer and spins the overlay, and draw renders a still base with a rotating top sprite.
 * positionSet stays false from a setTile call until update snaps onto the destination, and
 * checkIfReady exposes it to callers.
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
    class Enemy
    {
        public Tile tile = null;
        public Tile lastTile = null;
        
        /// <summary>
        /// Top-left pixel position used by draw; update moves it toward destination.
        /// </summary>
        private Vector2 location;
        /// <summary>
        /// Pixel target for location: the tile's position plus 20 on each axis plus this enemy's
        /// offset.
        /// </summary>
        private Vector2 destination = new Vector2(0, 0);
        private Texture2D enemy;
        /// <summary>
        /// True while the enemy rests at destination; setTile clears it and update sets it again on
        /// arrival.
        /// </summary>
        private bool positionSet = true;
        private bool nextTileSelected = false;
        /// <summary>
        /// Milliseconds gathered since the last tick, compared against maxEnemyRotation (30 ms) for
        /// both movement and spin.
        /// </summary>
        private int lastEnemyRotation = 0;
        /// <summary>
        /// Pixels moved per tick along the longer axis of travel.
        /// </summary>
        private int enemySpeed = 7;
        private int enemyNumber = 1;
        private int maxEnemyRotation = 30;
        private float enemyRotation = 0;
        private Color enemyColor1 = Color.White;
        private Color enemyColor2 = Color.Green;
        public bool active = true;
        private bool isMultiplayer = false;
        /// <summary>
        /// Extra pixel shift added to every destination, picked once in the constructor.
        /// </summary>
        private Vector2 offset = new Vector2(0, 0);

        /// <summary>
        /// False makes setTile leave a full glide to update; true makes it jump location almost
        /// onto the new tile.
        /// </summary>
        private bool movementSpeed = false;

        /// <summary>
        /// rand.Next(3) yields 0, 1 or 2: 1 gives offset (5,5), 2 gives (8,8), and 0 keeps (0,0),
        /// so enemies on the same tile can end at different spots.
        /// </summary>
        public Enemy(Texture2D image)
        {
            enemy = image;
            Random rand = new Random();
            switch (rand.Next(3))
            {
                case 1:
                    offset.X = 5;
                    offset.Y = 5;
                    enemySpeed = 7;
                    break;
                case 2:
                    offset.X = 8;
                    offset.Y = 8;
                    enemySpeed = 7;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Slow mode sets destination to location + (20,20) + offset and lets update glide there.
        /// Fast mode jumps location to location + (19,19) and aims one pixel further plus offset:
        /// with location (100,40) and offset (5,5), location becomes (119,59) and destination
        /// (125,65). Both modes clear positionSet.
        /// </summary>
        public void setTile(Tile tile, Vector2 location)
        {
            lastTile = this.tile;
            this.tile = tile;
            if (!movementSpeed)
            {
                destination = location;
                destination.X += 20;
                destination.Y += 20;
            }
            else
            {
                this.location = location;
                this.location.X += 19;
                this.location.Y += 19;
                destination.X = this.location.X + 1;
                destination.Y = this.location.Y + 1;
            }
            destination.X += offset.X;
            destination.Y += offset.Y;
            positionSet = false;
        }

        /// <summary>
        /// Places the enemy directly at the tile position plus (20,20), without offset, and aims
        /// destination at that spot plus offset; unlike setTile it leaves positionSet unchanged.
        /// </summary>
        public void setFirstTile(Tile tile, Vector2 location)
        {
            lastTile = this.tile;
            this.tile = tile;
            this.location = location;
            this.location.X += 20;
            this.location.Y += 20;
            destination.X = this.location.X;
            destination.Y = this.location.Y;

            destination.X += offset.X;
            destination.Y += offset.Y;

        }

        public void load()
        {
        }

        /// <summary>
        /// Acts only once at least 30 ms have gathered, then zeroes the count and discards any
        /// remainder.
        /// </summary>
        public void update(GameTime gameTime)
        {
            lastEnemyRotation += gameTime.ElapsedGameTime.Milliseconds;
            if (lastEnemyRotation >= maxEnemyRotation)
            {
                lastEnemyRotation =0;
                if (!positionSet)
                {
                    // Each axis that still differs gets plus or minus enemySpeed toward the
                    // target.
                    Vector2 moveVector = new Vector2(0, 0);
                    if (destination.X != location.X)
                    {
                        if (destination.X > location.X)
                            moveVector.X = enemySpeed;
                        else
                            moveVector.X = -enemySpeed;
                    }
                    if (destination.Y != location.Y)
                    {
                        if (destination.Y > location.Y)
                            moveVector.Y = enemySpeed;
                        else
                            moveVector.Y = -enemySpeed;
                    }

                    float distanceX = Math.Abs(destination.X - location.X);
                    float distanceY = Math.Abs(destination.Y - location.Y);
                    // While either gap is 4 or more, the shorter axis is scaled by the ratio of
                    // the gaps so the step heads straight at the target: gaps (40,10) turn (7,7)
                    // into (7,1.75). The divisor is never zero, since the larger gap here is at
                    // least 4.
                    if (distanceX >= 4 || distanceY >= 4)
                    {
                        if (distanceX < distanceY)
                        {
                            float factor = distanceX / distanceY;
                            moveVector.X *= factor;
                        }
                        else
                        {
                            float factor = distanceY / distanceX;
                            moveVector.Y *= factor;
                        }
                        location += moveVector;
                    }
                    else
                    {
                        // Within 4 pixels on both axes the enemy snaps onto the target and reports
                        // ready again.
                        location = destination;
                        positionSet = true;
                    }
                }
                // Only active enemies spin: each tick adds π/12, so a full turn takes 24 ticks
                // (about 720 ms), and the angle returns to 0 once past 2π.
                if (active)
                {
                    lastEnemyRotation = 0;
                    enemyRotation += (float)Math.PI / 12;
                    if (enemyRotation > 2*Math.PI)
                    {
                        enemyRotation = 0;
                    }
                }
            }                   
        }

        /// <summary>
        /// Draws the same 20×20 region twice: an unrotated base in enemyColor1 at depth .1, and a
        /// copy in enemyColor2 turned around its centre at depth .2. Origin (10,10) plus the +10
        /// shift keeps both sprites on the same spot.
        /// </summary>
        public void draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            
            spriteBatch.Draw(enemy, location, new Rectangle(0, 0, 20, 20),
                enemyColor1, 0, Vector2.Zero, 1f, SpriteEffects.None, .1f);

            spriteBatch.Draw(enemy, new Vector2(location.X + 10, location.Y + 10), new Rectangle(0, 0, 20, 20),
                enemyColor2, enemyRotation, new Vector2(10, 10), 1f, SpriteEffects.None, .2f);
        }

        /// <summary>
        /// If the enemy's tile is among the player's neighbours, it steps onto the player's tile.
        /// Otherwise a breadth-first search spreads from the player's tile, marking tiles as they
        /// are queued. It stops after the first expansion that finds a tile adjacent to the enemy
        /// in both directions, and the last such tile in that expansion wins.
        /// </summary>
        public void updateLocation(Tile playerTile, List<Tile> tileList)
        {
            List<Tile> tlist = new List<Tile>();//tiles to search
            tlist.Add(playerTile);
            Tile nextTile = null;//valid tile to return
            bool tileFound = false;//if tile has been found

            foreach (Tile t in playerTile.getNeighbors())//if player is adjacent to enemy
            {
                if (t == tile)
                {
                    nextTile = playerTile;
                    tileFound = true;
                }
            }
            while (tlist.Count > 0 && !tileFound)//if not all tiles have been searched and tile is not found
            {
                Tile t1 = tlist[0];
                tlist.RemoveAt(0);
                foreach (Tile t2 in t1.getNeighbors())
                {
                    if (!t2.isMarked())//if not marked already
                    {//check if player is neighbor to network of tiles between enemy and player
                        if (t2.checkIfNeighbor(tile) && tile.checkIfNeighbor(t2))
                        {
                            nextTile = t2;
                            tileFound = true;

                        }
                        // The player's tile is never marked, so it can reappear as a neighbour but
                        // is never queued.
                        if (t2 != playerTile)
                        {
                            t2.setMarked();
                            tlist.Add(t2);
                        }
                    }
                }
            }
            if (nextTile != null)//sets next location
            {
                // A found tile is targeted at getPlayerLocation; the random fallback uses
                // getLocation and requires the current tile to have at least one neighbour.
                setTile(nextTile, nextTile.getPlayerLocation());
            }
            else
            {
                Random rand = new Random();
                int number = rand.Next(tile.getNeighbors().Count);
                setTile(tile.getNeighbors()[number], tile.getNeighbors()[number].getLocation());
            }
            // tile now refers to the newly chosen tile, so any scaling on it is ended.
            if (tile.isScaling())
            {
                tile.endScaling();
            }

            //resets tile metadata
            foreach (Tile t in tileList)
            {
                // The search treats any marked tile as visited, and every tile in tileList is
                // reset after each call.
                t.reset();
            }
        }
       
        public Tile getCurrentTile()
        {
            return tile;
        }

        public void setLastTile(Tile lastTile)
        {
            this.lastTile = lastTile;
        }

        public Tile getLastTile()
        {
            return lastTile;
        }
        
        public bool checkIfReady()
        {
            return positionSet;
        }


        /// <summary>
        /// resets enemy metadata
        /// </summary>
        public void reset()
        {
            nextTileSelected = false;
        }

        public bool checkIfNextTileSelected()
        {
            return nextTileSelected;
        }

        public void setNextTileSelected()
        {
            nextTileSelected = true;
        }

        /// <summary>
        /// sets which enemy this is
        /// </summary>
        public void setOffset(int number)
        {
            enemyNumber = number;
            if (enemyNumber == 2)
            {
                enemySpeed = 7;
            }
        }

        /// <summary>
        /// activates enemy for multiplayer
        /// </summary>
        public void activate()
        {
            active = true;
            enemyColor1 = Color.White;
            enemyColor2 = Color.Green;
            // Without a current tile, only the flag and colours change.
            if (tile != null)
            {
                foreach (Tile t in tile.getNeighbors())
                {
                    t.beginScaling();
                }
            }
        }

        /// <summary>
        /// deactivates enemy for multiplayer
        /// </summary>
        public void deactivate()
        {
            active = false;
            enemyColor1 = Color.Gray;
            enemyColor2 = Color.Gray;
            enemyRotation = 0;
            // Scaling is ended around both the previous and the current tile, and either one is
            // skipped when null.
            if (lastTile != null)
            {
                foreach (Tile t in lastTile.getNeighbors())
                {
                    t.endScaling();
                }
            }
            if (tile != null)
            {
                foreach (Tile t in tile.getNeighbors())
                {
                    t.endScaling();
                }
            }
        }

        public bool isActive()
        {
            return active;
        }

        /// <summary>
        /// assigns weather multiplayer or not multiplayer
        /// </summary>
        public void setIsMultiplayer(bool multiplayer)
        {
            isMultiplayer = multiplayer;
        }

        /// <summary>
        /// sets speed
        /// </summary>
        public void setSpeed(bool speed)
        {
            // true selects the jump mode of setTile, false the glide.
            movementSpeed = speed;
        }

    }
}
