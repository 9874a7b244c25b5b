/*
 * The members' sign-in screen (LEVEL_SIGNIN): menuState says what it is opened for, 0 sign in,
 * 1 sign out, 2 sync the member's content.
 */
public class SignInMenu
{
	public static float menuState;
}
