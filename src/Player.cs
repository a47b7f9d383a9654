/*
 * Moves a player marker between board tiles and drives the enemies' choice of next tile. setTile
 * and its variants set a destination, and update then glides the marker there in fixed 30 ms
 * steps, marks the move done through positionSet and advances the destination tile's image.
 * Outside multiplayer, moving also hands the pulsing highlight from the old tile's neighbors to
 * the new tile's neighbors. updateEnemies runs a breadth-first search outward from the player's
 * tile to give each enemy an adjacent tile. It then clears the search flags on every tile and
 * enemy. checkIfReady and checkIfEnemiesReady let callers wait until movement has finished.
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
    class Player
    {
        public Tile tile;
        public Tile lastTile;
        Vector2 location;
        Texture2D player;
        List<Enemy> enemies;
        /// <summary>
        /// When false, moves glide toward the destination. When true, setTile places the marker one
        /// pixel short of it, so the next movement step snaps it into place.
        /// </summary>
        bool movementSpeed;
        int lastTimeMoved;
        int lastTimeChanged;
        bool isMultiplayer;


        /// <summary>
        /// maxDifferenceMovement is the milliseconds between movement steps. maxDifferenceChange is
        /// the milliseconds between animation frames.
        /// </summary>
        int maxDifferenceMovement = 30;
        int maxDifferenceChange = 110;

        Vector2 destination = new Vector2(0, 0);
        /// <summary>
        /// positionSet is true while the marker is at rest. setTile and setTileWithoutEnemy clear
        /// it, and update sets it again on arrival. playSound makes the tile sound play once per
        /// move.
        /// </summary>
        bool positionSet = true;
        bool playSound = true;

        /// <summary>
        /// The alpha of .6 draws the active marker translucent. deactivate replaces it with grey.
        /// </summary>
        Color playerColor = new Color(255, 255, 255, .6f);
        bool active = true;

        Vector2 playerPicture = new Vector2(0, 0);

        int speed = 7;

        public Player(Texture2D image)
        {
            player = image;
        }

        public void setTile(Tile tile, Vector2 location, List<Enemy> enemies)
        {
            // The previous tile is remembered so its neighbors' highlight can be switched off
            // below.
            lastTile = this.tile;
            this.tile = tile;
            if (movementSpeed == false)
            {
                destination = location;
                destination.X += 20;
                destination.Y += 20;
            }
            else
            {
                // Fast mode puts the marker at tile + 19 and the destination at tile + 20. The gap
                // is 1 pixel on each axis, under the arrival threshold of 4, so the next step
                // counts as arriving.
                this.location = location;
                this.location.X += 19;
                this.location.Y += 19;
                destination.X = this.location.X + 1;
                destination.Y = this.location.Y + 1;
            }
            positionSet = false;

            if (isMultiplayer == false)
            {

                if (lastTile != null)
                {
                    // endScaling runs before beginScaling. A tile that neighbors both the old and
                    // the new tile therefore ends up highlighted.
                    foreach (Tile t in lastTile.getNeighbors())
                    {
                        t.endScaling();
                    }
                }

                if (tile != null)
                {
                    foreach (Tile t in tile.getNeighbors())
                    {
                        t.beginScaling();
                    }
                }

            }

        }

        /// <summary>
        /// Same as setTile, except the neighbor highlight is switched over whether or not the game
        /// is multiplayer.
        /// </summary>
        public void setTileWithoutEnemy(Tile tile, Vector2 location)
        {
            lastTile = this.tile;
            this.tile = tile;
            if (movementSpeed == false)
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
            positionSet = false;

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
                    t.beginScaling();
                }
            }
       }

        /// <summary>
        /// Places the marker directly at tile + 20 with the destination equal to it, so no glide
        /// happens. lastTile and positionSet are left unchanged.
        /// </summary>
        public void setFirstTile(Tile tile, Vector2 location)
        {
            this.tile = tile;
            this.location = location;
            this.location.X += 20;
            this.location.Y += 20;
            destination.X = this.location.X;
            destination.Y = this.location.Y;

            if (isMultiplayer == false)
            {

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
                        t.beginScaling();
                    }
                }

            }

        }

        public void load()
        {

        }

        public void update(GameTime gameTime)
        {
            lastTimeMoved += gameTime.ElapsedGameTime.Milliseconds;
            // Movement happens only once at least 30 ms have built up, and then by one step.
            if (lastTimeMoved >= maxDifferenceMovement)
            {
                lastTimeMoved = 0;
                Vector2 change = new Vector2(0, 0);

                if (positionSet == false)
                {
                    if (destination.X != location.X)
                    {
                        if (destination.X > location.X)
                        {
                            change.X = speed;
                        }
                        else
                        {
                            change.X = -speed;
                        }

                    }
                    if (destination.Y != location.Y)
                    {
                        if (destination.Y > location.Y)
                        {
                            change.Y = speed;
                        }
                        else 
                        {
                            change.Y = -speed;
                        }
                    }
                    float biggerX = Math.Abs(destination.X - location.X);
                    float biggerY = Math.Abs(destination.Y - location.Y);
                    // The marker counts as arrived once it is within 4 pixels on both axes. It is
                    // snapped exactly onto the destination and the tile's image advances.
                    if (biggerX < 4 && biggerY < 4)
                    {
                        location = destination;
                        tile.nextImage();
                        positionSet = true;
                        playSound = true;
                    }
                    else
                    {
                        if (biggerX < biggerY)
                        {
                            // The axis with the smaller remaining distance is scaled by the ratio
                            // of distances. For 40 px left in X and 10 px in Y, change becomes (7,
                            // 1.75). The divisor cannot be zero here, because reaching this branch
                            // means at least one distance is 4 or more, and the divisor is the
                            // larger one.
                            float difference = biggerX / biggerY;
                            change.X = change.X * difference;
                        }

                        else
                        {
                            float difference = biggerY / biggerX;
                            change.Y = change.Y * difference;

                        }
                        location.X += change.X;
                        location.Y += change.Y;
                    }
                    // The tile sound starts once the marker is within 20 pixels on both axes.
                    // playSound stops it repeating until the next arrival re-arms it.
                    if (biggerX < 20 && biggerY < 20 && playSound == true)
                    {
                        tile.playSound();
                        playSound = false;
                    }
                }
            }
            lastTimeChanged += gameTime.ElapsedGameTime.Milliseconds;
            if (lastTimeChanged >= maxDifferenceChange)
            {
                lastTimeChanged = 0;
                if (active == true)
                {
                    // Steps through a 3x3 grid of 24-pixel frames, left to right and then top to
                    // bottom, wrapping from (48, 48) back to (0, 0). The animation pauses while
                    // the player is inactive.
                    if (playerPicture.X == 48)
                    {
                        playerPicture.X = 0;
                        if (playerPicture.Y == 48)
                        {
                            playerPicture.Y = 0;
                        }
                        else
                        {
                            playerPicture.Y += 24;
                        }
                    }
                    else
                    {
                        playerPicture.X += 24;
                    }
                }
            }
        }

        public void draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(player, location, new Rectangle((int)playerPicture.X, (int)playerPicture.Y, 24, 24), playerColor, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0.1f);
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

        

        public void updateEnemies(List<Enemy> enemies, List<Tile> tileList)
        {
            List<Tile> tiles = new List<Tile>();
            // The search begins at the player's tile, so tile must already be set. Marked tiles
            // are never queued twice.
            tiles.Add(tile);
            tile.setMarked();

            // The breadth-first search stops as soon as every enemy has a next tile, or when the
            // queue runs out.
            while (tiles.Count > 0 && checkIfEnemiesTileReady(enemies) == false)
            {
                Tile currentTile = tiles[0];
                tiles.RemoveAt(0);

                foreach (Tile t in currentTile.getNeighbors())
                {
                    // A tile already claimed as some enemy's next tile is skipped. Otherwise,
                    // every enemy still waiting whose current tile is in this tile's neighbor list
                    // is sent to it, so enemies close in along the search front.
                    if (t.isMarked() == false && t.checkIsNextEnemyTile() == false)
                    {
                        foreach (Enemy e in enemies)
                        {
                            if (e.checkIfNextTileSelected() == false && t.checkIfNeighbor(e.getCurrentTile()))
                            {
                                e.setTile(t, t.getLocation());
                                e.setNextTileSelected();
                                e.getCurrentTile().setIsNextEnemyTile();
                            }
                        }
                        t.setMarked();
                        tiles.Add(t);
                    }
                }
            }

            Random rand = new Random();
            int index = 0;
            foreach (Enemy e in enemies)
            {
                if (e.checkIfNextTileSelected() == false)
                {
                    // Enemies the search did not reach pick a random neighbor of their current
                    // tile. If that neighbor is already claimed, the enemy gets no new tile this
                    // turn.
                    index = rand.Next(e.getCurrentTile().getNeighbors().Count);
                    if (e.getCurrentTile().getNeighbors()[index].checkIsNextEnemyTile() == false)
                    {
                        e.setTile(e.getCurrentTile().getNeighbors()[index], e.getCurrentTile().getNeighbors()[index].getLocation());
                        e.getCurrentTile().setIsNextEnemyTile();
                    }

                }
            }

            // The marked and next-enemy flags only matter during this call, so they are cleared on
            // every tile in tileList and on every enemy before returning.
            foreach (Tile t in tileList)
            {
                t.reset();
            }

            foreach (Enemy e in enemies)
            {
                e.reset();
            }

           

        }

        /// <summary>
        /// Returns true for an empty list. It returns false as soon as any enemy still lacks a next
        /// tile.
        /// </summary>
        public bool checkIfEnemiesTileReady(List<Enemy> enemies)
        {
            foreach (Enemy e in enemies)
            {
                if (e.checkIfNextTileSelected() == false)
                {
                    return false;
                }
            }
            return true;
        }

        public bool checkIfEnemiesReady(List<Enemy> enemies)
        {
            foreach (Enemy e in enemies)
            {
                if (e.checkIfReady() == false)
                {
                    return false;
                }
            }
            return true;
        }

        public void setEnemies(List<Enemy> enemies)
        {
            this.enemies = enemies;
        }

        public void activate(List<Enemy> enemies)
        {
            active = true;
            playerColor = new Color(255, 255, 255, .6f);

            if (tile != null)
            {
                // Turns on the pulse around the current tile, then turns it off again on any
                // neighbor an enemy stands on.
                foreach (Tile t in tile.getNeighbors())
                {
                    t.beginScaling();

                    foreach(Enemy e in enemies)
                    {
                        if (e.getCurrentTile() == t)
                        {
                            t.endScaling();
                        }
                    }
                }
            }
        }

        public void deactivate()
        {
            active = false;
            // Stops the pulse on the neighbors of both the current and the previous tile.
            playerColor = Color.Gray;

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

        public void setIsMultiplayer(bool multiplayer)
        {
            isMultiplayer = multiplayer;
        }

        public void setSpeed(bool speed)
        {
            movementSpeed = speed;
        }


    }
}
