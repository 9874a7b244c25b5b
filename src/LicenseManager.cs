/*
 * The members' licence. login asks the members' server for it (0 granted, 1 refused: the player must
 * sign in), logout gives it up. In the members' version licenseTest asks again every checkTime seconds
 * and, when the licence is refused, locks the store content until it is granted again.
 */
public class LicenseManager
{
	private Context ctx;
	public float checkTime = 60f;
	private float timeToCheck;

	public LicenseManager(Context ctx) {
		this.ctx = ctx;
	}

	public void licenseTest(GameItem[] modelItems, GameItem[] landItems, float dt) {
		if (ctx.membersFlag != 1f) {
			return;
		}
		timeToCheck -= dt;
		if (timeToCheck > 0f) {
			return;
		}
		timeToCheck = checkTime;
		if (login(ctx.webAddress) == 0) {
			return;
		}
		lockContent(modelItems);
		lockContent(landItems);
	}

	private void lockContent(GameItem[] items) {
		if (items == null) {
			return;
		}
		for (int i = 0; i < items.Length; i++) {
			if (items[i].localContent == 0f && items[i].importedContent == 0f) {
				items[i].state = 0f;
			}
		}
	}

	public int login(string webAddress) {
		if (MembersServer.Login(webAddress)) {
			ctx.membersLogin = 1f;
			return 0;
		}
		ctx.membersLogin = 0f;
		return 1;
	}

	public void logout(string webAddress) {
		ctx.membersLogin = 0f;
	}
}
