// Stand-in for the members' licence and sign-in server (at the game's content address), which can't be had:
// it refuses every sign-in and every licence check.
public static class MembersServer
{
    /// Whether the server at that address grants the member's licence: the stand-in never does.
    public static bool Login(string webAddress) => false;
}
