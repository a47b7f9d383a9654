/*
 * Runs a short falling-particle effect. makeFlakes or makeFlakesMenu adds particles, update moves
 * them down in timed steps and removes each one after it has fallen 50 pixels, and draw renders
 * what is left. Each particle is kept as one entry at the same index in three parallel lists: its
 * starting Y, its current Y and its fixed X. Every add and remove touches all three lists together
 * so the indexes stay aligned. reset empties all three at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Brittle2
{
    class Flake
    {

        Texture2D image;
        /// <summary>
        /// Milliseconds gathered since the last downward step. It is compared against
        /// maxTimeLastMove, so particles move at most once every 60 ms, however fast frames arrive.
        /// </summary>
        int timeLastMove;
        int maxTimeLastMove = 60;
        /// <summary>
        /// originalPositions holds each particle's spawn Y. It is kept only so update can measure
        /// how far the particle has fallen.
        /// </summary>
        List<int> originalPositions = new List<int>();
        List<int> newPositions = new List<int>();
        List<int> xPositions = new List<int>();

        public Flake(Texture2D image)
        {
            this.image = image;
        }

        public void update (GameTime gameTime, Random rand)
        {
            timeLastMove += gameTime.ElapsedGameTime.Milliseconds;

            if (timeLastMove >= maxTimeLastMove)
            {
                timeLastMove = 0;

                 for (int i = 0; i < newPositions.Count; i++)
                {
                    // Random.Next's upper bound is exclusive, so each step moves a particle 3 to 5
                    // pixels. Covering 50 pixels therefore takes between 10 and 17 steps, which is
                    // about 0.6 to 1 second at 60 ms per step.
                    newPositions[i] += rand.Next(3, 6);

                }
            }

            // The loop walks backwards so RemoveAt does not shift the indexes still to be visited.
            // It runs every frame, not only on move steps.
            for (int j = newPositions.Count - 1; j >= 0; j--)
                {
                    if (newPositions[j] - originalPositions[j] >= 50)
                    {
                        newPositions.RemoveAt(j);
                        originalPositions.RemoveAt(j);
                        xPositions.RemoveAt(j);
                    }
                }

        }

        public void draw (SpriteBatch spriteBatch)
        {
            for (int i = 0; i < newPositions.Count; i++)
            {

                // The source region is the texture's top-left 5x5 pixels. It is drawn with a
                // rotation of 1 radian at layer depth 0.1.
                spriteBatch.Draw(image, new Vector2(xPositions[i], newPositions[i]), new Rectangle(0, 0, 5, 5), Color.White, 1f, Vector2.Zero, 1f, SpriteEffects.None, 0.1f);
            }
        }

        public void makeFlakes(Vector2 position)
        {
            // Adds ten particles in a fixed, uneven pattern spread from 4 to 58 pixels right of
            // the given position and 10 to 27 pixels below it.
            originalPositions.Add((int)position.Y + 10);
            newPositions.Add((int)position.Y + 10);
            xPositions.Add((int)position.X + 4);
            originalPositions.Add((int)position.Y + 15);
            newPositions.Add((int)position.Y + 15);
            xPositions.Add((int)position.X + 10);
            originalPositions.Add((int)position.Y + 12);
            newPositions.Add((int)position.Y + 12);
            xPositions.Add((int)position.X + 15);
            originalPositions.Add((int)position.Y + 27);
            newPositions.Add((int)position.Y + 27);
            xPositions.Add((int)position.X + 22);
            originalPositions.Add((int)position.Y + 20);
            newPositions.Add((int)position.Y + 20);
            xPositions.Add((int)position.X + 30);
            originalPositions.Add((int)position.Y + 17);
            newPositions.Add((int)position.Y + 17);
            xPositions.Add((int)position.X + 36);
            originalPositions.Add((int)position.Y + 13);
            newPositions.Add((int)position.Y + 13);
            xPositions.Add((int)position.X + 43);
            originalPositions.Add((int)position.Y + 25);
            newPositions.Add((int)position.Y + 25);
            xPositions.Add((int)position.X + 50);
            originalPositions.Add((int)position.Y + 15);
            newPositions.Add((int)position.Y + 15);
            xPositions.Add((int)position.X + 53);
            originalPositions.Add((int)position.Y + 10);
            newPositions.Add((int)position.Y + 10);
            xPositions.Add((int)position.X + 58);
        }

        public void makeFlakesMenu(Vector2 position)
        {
            // Adds a single particle exactly at the given position.
            originalPositions.Add((int)position.Y);
            newPositions.Add((int)position.Y);
            xPositions.Add((int)position.X);


        }

        public void reset()
        {
            originalPositions.Clear();
            newPositions.Clear();
            xPositions.Clear();
        }
    }
}
