public class Constants
{
    public static class User
    {
        // granted to the player for each friend who joined with his invite code
        public static Cost INVITE_SERVER_AWARD { get { return new Cost(0, 5); } }

        // granted to a new player who entered a friend's invite code
        public static Cost INVITE_SUCCESS_AWARD { get { return new Cost(3000, 5); } }

        // granted on each new level
        public static Cost LEVEL_UP_AWARD { get { return new Cost(1000, 2); } }
    }
}
