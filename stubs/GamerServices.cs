// Stand-in for the Xbox 360's Microsoft.Xna.Framework.GamerServices (sign-in, the Guide overlay and the
// marketplace), which MonoGame does not have. It is not that service: nobody is signed in, no store is
// reachable and the game stays in trial mode; it only lets the game's code run on the desktop.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        // Unpaid: only the tests can change it.
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No marketplace is reachable here.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Error.WriteLine(title + ": " + text);
            return Completed.Result<int?>(null, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return Completed.Value<int?>(result);
        }
    }

    public enum MessageBoxIcon
    {
        None
    }

    public enum GamerPresenceMode
    {
        AtMenu,
        SinglePlayer
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public abstract class Gamer
    {
        public static IEnumerable<SignedInGamer> SignedInGamers
        {
            get { return Array.Empty<SignedInGamer>(); }
        }
    }

    public class SignedInGamer : Gamer
    {
        public GamerPresence Presence { get; } = new GamerPresence();
    }
}
