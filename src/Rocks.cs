/*
 * Keeps a drifting set of small rock sprites in five parallel lists, where index i in each list
 * describes one rock. generateRocks appends a rock right of X 815. update moves every rock left
 * and up in fixed time steps and drops any that pass -15 on either axis, and draw renders the
 * rest. Every add and remove touches all five lists, keeping their lengths equal.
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

namespace Brittle2
{
    class Rocks
    {
        private Texture2D image;
        private int timeLastMove = 0;
        private int maxTimeLastMove = 40;
        private List<int> positionsX = new List<int>();
        private List<int> positionsY = new List<int>();

        private List<float> layer = new List<float>();
        private List<int> speedX = new List<int>();
        private List<int> speedY = new List<int>();

        public Rocks(Texture2D image)
        {
            this.image = image;
        }

        public void update(GameTime gameTime)
        {
            // Rocks move only once 40 ms have gathered; the remainder is discarded.
            timeLastMove += gameTime.ElapsedGameTime.Milliseconds;
            if (timeLastMove >= maxTimeLastMove)
            {
                timeLastMove = 0;
                for (int i = 0; i < positionsX.Count; i++)
                {
                    // Fixed extras of 8 and 2 keep even a zero-speed rock moving.
                    positionsX[i] -= (speedX[i] + 8);
                    positionsY[i] -= (speedY[i] + 2);
                }
            }
            // Walks backward so RemoveAt never shifts an unvisited rock into the current index.
            for (int i = positionsX.Count - 1; i >= 0; i--)
            {
                if (positionsX[i] < -15 || positionsY[i] < -15)
                {
                    positionsX.RemoveAt(i);
                    positionsY.RemoveAt(i);
                    layer.RemoveAt(i);
                    speedX.RemoveAt(i);
                    speedY.RemoveAt(i);
                }
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < positionsX.Count; i++)
            {
                // Each rock is a 15×15 region turned a fixed 1 radian about its top-left corner,
                // drawn at its stored layer depth.
                spriteBatch.Draw(image, new Vector2(positionsX[i],positionsY[i]), new Rectangle(0, 0, 15, 15),
                    Color.White, 1, Vector2.Zero, 1f, SpriteEffects.None, layer[i]);
            }
        }

        public void generateRocks(Random rand)
        {
            // x runs from 1 to 15, giving start X 825–965, Y 80–1200 and speedX = x / 3 (integer
            // division). z of 1 or 2 picks depth .75 or .1 and sets speedY = z·2 + x / 8. With x =
            // 4 and z = 2: start (855, 320), speedX 1, speedY 4, so each step moves the rock 9
            // left and 6 up.
            int x = rand.Next(1,16);
            positionsX.Add(815+10*x);
            positionsY.Add(x * 80);
            int z = rand.Next(1, 3);
            if (z == 1)
            {
                layer.Add(.75f);
            }
            else {
                layer.Add(.1f);
            }
            speedX.Add(x / 3);
            speedY.Add(z*2+x/8);
        }

        public void reset()
        {
            positionsX.Clear();
            positionsY.Clear();
            layer.Clear();
            speedX.Clear();
            speedY.Clear();
        }
    }
}
