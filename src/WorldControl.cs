using UnityEngine;

/*
 * The world of a field built from tiles: the field (a GameItem) is the level, the tile manager's
 * children are its sectors, played in turn, and each sector's children are its tiles. A sector
 * completed opens the next one; the last one completes the level.
 */
public class WorldControl
{
	public static string tileManagerName = "TileManager(Clone)";

	public GameObject tileManager;
	public GameItem curLevel;
	public SectorObject[] sectors;
	public TileObject lastTile;

	public WorldControl(GameItem level, GameObject tm) {
		tileManager = tm;
		curLevel = level;
		sectors = new SectorObject[tm.transform.childCount];
		for (int i = 0; i < sectors.Length; i++) {
			sectors[i] = new SectorObject(this, tm.transform.GetChild(i).gameObject);
		}
		curLevel.levelCompleted = sectors.Length == 0;
		setSector(0);
	}

	public int getSectorInd() {
		return curLevel.curInd;
	}

	private void setSector(int i) {
		curLevel.curInd = i;
		curLevel.curSector = i < sectors.Length ? sectors[i] : null;
		if (curLevel.curSector != null && curLevel.curSector.tiles.Length > 0) {
			lastTile = curLevel.curSector.tiles[0];
		}
	}

	public void sectorDone(SectorObject s) {
		if (s != curLevel.curSector) {
			return;
		}
		if (curLevel.curInd + 1 < sectors.Length) {
			setSector(curLevel.curInd + 1);
		} else {
			curLevel.levelCompleted = true;
		}
	}
}

public class SectorObject
{
	public GameObject sector;
	public TileObject[] tiles;
	private WorldControl wc;
	private bool sectorCompleted_;

	public SectorObject(WorldControl wc, GameObject sector) {
		this.wc = wc;
		this.sector = sector;
		tiles = new TileObject[sector.transform.childCount];
		for (int i = 0; i < tiles.Length; i++) {
			tiles[i] = new TileObject(sector.transform.GetChild(i).gameObject);
		}
	}

	public bool sectorCompleted {
		get { return sectorCompleted_; }
		set {
			sectorCompleted_ = value;
			if (value) {
				wc.sectorDone(this);
			}
		}
	}
}

/*
 * A tile of the track: the model enters it along its forward axis, x or z, in the direction of that
 * axis (1) or against it (-1). camMode 1 keeps the follow camera on the tile's centre line.
 */
public class TileObject
{
	public GameObject tile;
	public float direction;
	public float camMode;
	private Vector3 entryAxis;

	public TileObject(GameObject tile) {
		this.tile = tile;
		Vector3 f = tile.transform.forward;
		if (Mathf.Abs(f.x) > Mathf.Abs(f.z)) {
			entryAxis = new Vector3(1, 0, 0);
			direction = Mathf.Sign(f.x);
		} else {
			entryAxis = new Vector3(0, 0, 1);
			direction = Mathf.Sign(f.z);
		}
	}

	public Vector3 getEntryAxis() {
		return entryAxis;
	}

	public int getCamMode() {
		return (int)camMode;
	}
}
