/*
 * Moves a sprite along a fixed route of eleven screen waypoints, with one table for the player and
 * a slightly offset one for the enemy. restart puts the character at its start point and aims it
 * at waypoint 0. update then steps it toward each destination on a 30 ms tick, and on arrival
 * nextPosition moves on to the next waypoint. After the last waypoint the character jumps back to
 * its start and raises isDone. load must run before restart, because the waypoint tables are empty
 * until then.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Brittle2
{
    class RunningCharacter
    {
        private Vector2 location;
        /// <summary>
        /// Same point as the enemy's start; the constructor copies it into location, so a new
        /// character sits here until restart.
        /// </summary>
        private Vector2 destination = new Vector2(870, 400);
        private Texture2D character;
        /// <summary>
        /// Each entry is an {x, y} pair; the inner arrays stay null until load fills them, so
        /// reading a waypoint before load throws.
        /// </summary>
        private int[][] playerPositions = new int[11][];
        private int[][] enemyPositions = new int[11][];
        private int currentPosition;
        /// <summary>
        /// True means at rest; update only moves the character while this is false.
        /// </summary>
        private bool positionSet = true;
        /// <summary>
        /// Millisecond accumulators: movement steps every 30 ms, and the player's animation frame
        /// changes every 110 ms.
        /// </summary>
        private int lastTimeMoved = 0;
        private int maxDifferenceMovement = 30;
        private int lastTimeChanged = 0;
        private int maxDifferenceChange = 110;
        private bool isPlayer = true;
        private float enemyRotation = 0;
        private Color playerColor = new Color(255f, 255f, 255f, 0.6f);
        private Vector2 characterPicture = new Vector2(0, 0);
        /// <summary>
        /// Starts true and is cleared only by restart.
        /// </summary>
        public bool isDone = true;

        public RunningCharacter(Texture2D image, bool isPlayer)
        {
            character = image;
            this.isPlayer = isPlayer;
            this.location = destination;

        }

        /// <summary>
        /// Snaps both location and destination to the point and marks it as arrived, so update
        /// stops moving it.
        /// </summary>
        public void setLocation(Vector2 location)
        {
            this.location = location;
            this.destination.X = this.location.X;
            this.destination.Y = this.location.Y;
            positionSet = true;
        }

        /// <summary>
        /// Reads the table without a bounds check; callers keep currentPosition within 0..10.
        /// </summary>
        public void setNextDestination()
        {

            if (isPlayer)
            {
                destination.X = playerPositions[currentPosition][0];
                destination.Y = playerPositions[currentPosition][1];
            }
            else
            {
                destination.X = enemyPositions[currentPosition][0];
                destination.Y = enemyPositions[currentPosition][1];
            }

            positionSet = false;
        }

        public void load()
        {
            //for player
            playerPositions[0] = new int[] { 600, 380 };
            playerPositions[1] = new int[] { 530, 300 };
            playerPositions[2] = new int[] { 550, 270 };
            playerPositions[3] = new int[] { 510, 310 };
            playerPositions[4] = new int[] { 470, 250 };
            playerPositions[5] = new int[] { 490, 210 };

            playerPositions[6] = new int[] { 520, 170 };
            playerPositions[7] = new int[] { 520, 120 };
            playerPositions[8] = new int[] { 480, 80 };
            playerPositions[9] = new int[] { 550, 20 };
            playerPositions[10] = new int[] { 520, -50 };

            //for enemy
            enemyPositions[0] = new int[] { 600, 400 };
            enemyPositions[1] = new int[] { 530, 320 };
            enemyPositions[2] = new int[] { 550, 290 };
            enemyPositions[3] = new int[] { 530, 330 };
            enemyPositions[4] = new int[] { 470, 270 };
            enemyPositions[5] = new int[] { 490, 230 };
            enemyPositions[6] = new int[] { 520, 190 };
            enemyPositions[7] = new int[] { 520, 140 };
            enemyPositions[8] = new int[] { 480, 100 };
            enemyPositions[9] = new int[] { 550, 40 };
            enemyPositions[10] = new int[] { 520, -30 };
        }


        public void update(GameTime gameTime)
        {
            lastTimeMoved += gameTime.ElapsedGameTime.Milliseconds;
            if (lastTimeMoved >= maxDifferenceMovement)
            {
                // Reset to zero rather than reduced by 30, so time beyond the threshold is
                // dropped.
                lastTimeMoved = 0;
                Vector2 velocity = new Vector2(0, 0);
                int maxVelocity = 7;
                if (!positionSet)
                {

                    if (destination.X != location.X)
                    {
                        if (destination.X > location.X)
                        {
                            velocity.X = maxVelocity;
                        }
                        else
                        {
                            velocity.X = -maxVelocity;
                        }
                    }

                    if (destination.Y != location.Y)
                    {
                        if (destination.Y > location.Y)
                        {
                            velocity.Y = maxVelocity;
                        }

                        else
                        {
                            velocity.Y = -maxVelocity;
                        }
                    }

                    // These are the remaining distances on each axis, not speeds.
                    float velX = Math.Abs(destination.X - location.X);
                    float velY = Math.Abs(destination.Y - location.Y);

                    // Within 4 px on both axes the character snaps to the target; otherwise the
                    // shorter axis is scaled by the distance ratio so both axes arrive together.
                    // Example: from (600,380) to (530,300), dx=70 and dy=80, so X becomes
                    // -7*0.875=-6.125 while Y stays -7.
                    if (velX >= 4 || velY >= 4)
                    {
                        if (velX < velY)
                        {
                            float part = velX / velY;
                            velocity.X = velocity.X * (part);
                        }

                        else
                        {
                            float part = velY / velX;
                            velocity.Y = velocity.Y * (part);
                        }

                        location += velocity;
                    }

                    else
                    {
                        // nextPosition may set a new destination and clear positionSet again, so
                        // movement continues without a pause.
                        location = destination;
                        positionSet = true;
                        nextPosition();
                    }
                }

                if (!isPlayer)
                {
                    // Turns a twenty-fourth of a circle per movement tick, one full turn about
                    // every 720 ms.
                    enemyRotation += MathHelper.TwoPi / 24;
                    if (enemyRotation > (Math.PI * 2))
                        enemyRotation = 0;
                }
            }

            // The animation runs on its own timer, even while the character is at rest.
            if (isPlayer)
            {
                lastTimeChanged += gameTime.ElapsedGameTime.Milliseconds;
                if (lastTimeChanged >= maxDifferenceChange)
                {
                    lastTimeChanged = 0;

                    // Walks a 3x3 grid of 24 px cells row by row, giving nine frames; after cell
                    // (48,48) it wraps back to (0,0).
                    if (characterPicture.X == 48)
                    {
                        characterPicture.X = 0;
                        if (characterPicture.Y == 48)
                        {
                            characterPicture.Y = 0;
                        }

                        else
                        {
                            characterPicture.Y += 24;
                        }
                    }

                    else
                    {
                        characterPicture.X += 24;
                    }
                }
            }
        }


        public void draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isPlayer)
            {
                // Draws the current 24x24 frame, tinted white at 0.6 alpha, at layer depth 0.1.
                spriteBatch.Draw(character,
                location,
                new Rectangle((int)characterPicture.X, (int)characterPicture.Y, 24, 24),
                playerColor,
                0f,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0.1f);
            }

            else
            {
                // The enemy is a fixed 20x20 frame, drawn once still and once as a light-gray
                // rotating copy.
                spriteBatch.Draw(character,
                location,
                new Rectangle(0, 0, 20, 20),
                Color.White,
                0f,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0.2f);

                // The origin (10,10) is the frame's centre, and offsetting the position by 10 puts
                // that centre over the still copy's centre, so it spins in place.
                spriteBatch.Draw(character,
                    new Vector2(location.X + 10, location.Y + 10),
                    new Rectangle(0, 0, 20, 20),
                    Color.LightGray,
                    enemyRotation,
                    new Vector2(10, 10),
                    1,
                    SpriteEffects.None,
                    0.1f);
            }

        }


        /// <summary>
        /// True after arriving at the current destination or after setLocation.
        /// </summary>
        public bool checkIfReady()
        {
            return positionSet;
        }

        /// <summary>
        /// Start points are (850,380) for the player and (870,400) for the enemy;
        /// setNextDestination then aims at waypoint 0 and clears positionSet, so update starts
        /// moving the character.
        /// </summary>
        public void restart()
        {
            this.isDone = false;
            currentPosition = 0;
            if (isPlayer)
            {
               setLocation(new Vector2(850, 380));
            }
            else
            {
                setLocation(new Vector2(870, 400));
            }
            setNextDestination();
        }

        /// <summary>
        /// Once index 11 is reached, the character returns to its start and positionSet stays true,
        /// so it waits there until restart.
        /// </summary>
        public void nextPosition()
        {
            currentPosition++;
            if (currentPosition < 11)
            {
                setNextDestination();
            }

            else
            {
                if (isPlayer)
                {
                    setLocation(new Vector2(850, 380));
                }
                else
                {
                    setLocation(new Vector2(870, 400));
                }
                this.isDone = true;
            }
        }

        /// <summary>
        /// Returns the same value as the public isDone field.
        /// </summary>
        public bool getIsDone()
        {
            return this.isDone;
        }

    }
}
