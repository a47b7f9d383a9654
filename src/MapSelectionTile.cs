/*
 * Represents one clickable entry in a vertical list of maps. The map number sets both the tile's
 * starting row, 60 pixels apart from y = 60, and its tint. The list can be scrolled with
 * moveYLocation and restored with resetLocations. clicked tests the same 200x40 area that draw
 * fills, so what is hit matches what is shown.
 */
using System;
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
    class MapSelectionTile
    {
        int mapNumber;
        Vector2 location;
        String mapName;
        SpriteFont font;
        Vector2 originalLocation;
        Texture2D background;
        Texture2D background2;
        Color tileColor;

        public MapSelectionTile(int mapNumber, String mapName, SpriteFont font, Texture2D background, Texture2D background2)
        {
            this.mapName = mapName;
            this.mapNumber = mapNumber;
            // The Y position is a row 60 pixels apart per map number. Map 0 starts at y = 60 and
            // map 2 at y = 180.
            location = new Vector2(20, (mapNumber * 60) + 60);
            originalLocation = location;
            this.font = font;
            this.background = background;
            this.background2 = background2;
            // The tint is derived from the map number. Map 2 gives (136, 70, 50).
            tileColor = new Color(130 + (mapNumber * 3), 60 + (mapNumber * 5), 30 + (mapNumber * 10));
        }

        public void draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only the tile that currently sits exactly at y = 60, the top row after scrolling,
            // gets the larger second background drawn behind it.
            if (location.Y == 60)
            {
                spriteBatch.Draw(background2, new Vector2(location.X + 40, location.Y - 13), new Rectangle(0, 0, 200, 50), Color.White);
            }

            spriteBatch.Draw(background, new Vector2(location.X + 40, location.Y - 8), new Rectangle(0, 0, 200, 40), tileColor);
            spriteBatch.DrawString(font, mapName, new Vector2(location.X + 49, location.Y), Color.Black);
        }

        public void update(GameTime gameTime)
        {

        }

        public bool clicked(Vector2 clickLocation)
        {
            // This rectangle matches the background drawn in draw, shifted 40 pixels right and 8
            // pixels up from location.
            Rectangle clickRectangle = new Rectangle((int)location.X + 40, (int)location.Y - 8, 200, 40);
            if (clickRectangle.Contains(new Point((int)clickLocation.X, (int)clickLocation.Y)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int getNumber()
        {
            return mapNumber;
        }

        public int getYLocation()
        {
            // Returns the top edge of the drawn background, not the raw location.
            return (int)location.Y - 8;
        }

        public void moveYLocation(float yLocation)
        {
            location.Y += yLocation;
        }

        public void resetLocations()
        {
            location = originalLocation;
        }

        public void setColor(bool multiplayerSet)
        {
            if (multiplayerSet == true)
            {
                tileColor = new Color(50,50,50);
            }
            else
            {
                // Recomputes the same number-based tint as the constructor, undoing the grey set
                // for multiplayer.
                tileColor = new Color(130 + (mapNumber * 3), 60 + (mapNumber * 5), 30 + (mapNumber * 10));
            }
            
        }

    }
}
