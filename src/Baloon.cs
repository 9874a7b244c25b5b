using UnityEngine;

/*
 * A balloon of a balloon game (a field whose gameType is 1 or 2), placed in the field's TileManager.
 * Once in play it is counted by the flight's menu (addBaloon); the model popping it (coming within
 * radius) is counted too (popBaloon). In a game of sectors (gameType 2) a balloon is in play while the
 * sector it lies in is the current one of the WorldControl.
 */
public class Baloon : MonoBehaviour
{
	public int id;
	public float radius = 1;
	private bool added;

	void Update()
	{
		Context ctx = Context.getContext();
		GameObject menu = GameObject.Find("GameCamera");
		if (ctx == null || ctx.model == null || menu == null)
			return;
		if (!added)
		{
			WorldControl wc = ctx.getGX().getWorldControl();
			if (ctx.gType == Context.G_BALPOP2 && (wc == null || wc.curLevel.curSector == null || !transform.IsChildOf(wc.curLevel.curSector.sector.transform)))
				return;
			added = true;
			menu.SendMessage("addBaloon", id);
		}
		if ((ctx.model.transform.position - transform.position).magnitude < radius)
		{
			menu.SendMessage("popBaloon", id);
			Destroy(gameObject);
		}
	}
}
