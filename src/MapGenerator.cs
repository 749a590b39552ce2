/*
 * Keeps pools of map objects that Start creates once and parks at an off-map point, and on each
 * CreateMap call moves them to random free spots. Start fills per-kind lists in counts read from
 * Values. CreateMapRoutine parks everything, resets related pools, picks the plain or Easter
 * layout and places one group after another through LocateObjectsRoutine, whose overlap checks
 * make the order of groups matter. The Return methods park a used object again or, in Death mode,
 * put it straight back on the map. Sitting at the parking point marks an object as unused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
    /// <summary>
    /// The first Awake sets this. Any later MapGenerator destroys its own game object, so Instance
    /// keeps pointing at the first one.
    /// </summary>
    private static MapGenerator instance;

    public SpriteRenderer mapGround;

    /// <summary>
    /// CreateMapRoutine shows index 0 for the plain layout and index 1 for the Easter layout, so
    /// the array needs at least two sprites.
    /// </summary>
    public Sprite[] grounds;

    //Containers
    public Transform TreeContainer;

    public Transform RangeWeaponContainer;

    public Transform MeleeWeaponContainer;

    public Transform WallContainer;

    public Transform BoxContainer;

    public Transform EggContainer;

    public Transform TentContainer;

    //Lists
    private List<Transform> treeList;

    /// <summary>
    /// Placed instead of treeList when the Easter layout is chosen. The plain layout leaves these
    /// trees parked.
    /// </summary>
    private List<Transform> easterTreeList;

    private List<Transform> boxList;

    private List<Transform> wallList;

    /// <summary>
    /// Holds the Easter wall prefabs plus every Wall1 instance. Those instances are also in
    /// wallList, so they are placed in either layout.
    /// </summary>
    private List<Transform> easterWallList;

    /// <summary>
    /// Holds the transforms of both melee and range idle weapons. ResetRangeWeaponsData tells them
    /// apart by component.
    /// </summary>
    private List<Transform> idleWeaponList;

    private List<Transform> easterEggList;

    /// <summary>
    /// CreateMapRoutine parks these eggs but never places them. LocateAnGoldenEgg puts them on the
    /// map one at a time.
    /// </summary>
    private List<Transform> goldenEggList;

    private List<Transform> tentList;

    //Tree Prefabs
    public Transform treeOnePrefab;

    public Transform treeTwoPrefab;

    public Transform treeThreePrefab;

    public Transform treeFourPrefab;

    public Transform easterEggPrefab;

    public Transform goldenEggPrefab;

    /// <summary>
    /// Start reads indices 0 to 4, so the array needs at least five prefabs.
    /// </summary>
    public Transform[] easterTreePrefabs;

    /// <summary>
    /// Start reads indices 0 to 3, so the array needs at least four prefabs.
    /// </summary>
    public Transform[] easterWallPrefabs;

    /// <summary>
    /// Must hold at least one sprite whenever EasterEggCount is positive. Random.Range(0, 0)
    /// returns 0, and that index would be out of range on an empty array.
    /// </summary>
    public Sprite[] eggsVisuals;

    //Wall Prefabs
    public Transform rockPrefab;

    public Transform campFirePrefab;

    public Transform wallPrefab;

    public Transform wall1Prefab;

    public Transform wall2Prefab;

    public Transform wall3Prefab;

    public Transform wall4Prefab;

    public Transform blueTentPrefab;

    public Transform greenTentPrefab;

    public Transform redTentPrefab;

    //Box Prefabs
    public Transform ammoBoxPrefab;

    public Transform healthBoxPrefab;

    public IdleMeleeWeapon idleMeleeWeaponPrefab;

    public IdleRangeWeapon idleRangeWeaponPrefab;

    /// <summary>
    /// Set to (-200, -200) in Start. It is the parking point for every unused pooled object.
    /// </summary>
    private Vector2 initialPosition;

    public static MapGenerator Instance
    {
        get { return instance; }
    }

    #region Unity Methods

    void Awake()
    {
		if (instance == null)
		{
            instance = this;
        }
		else
		{
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Every pooled object is created here and returned here. LocateAnGoldenEgg compares
        // against this exact value to find a free egg.
        initialPosition = Vector2.one * -200;

        #region INITIALIZATION
        treeList = new List<Transform>();
        boxList = new List<Transform>();
        wallList = new List<Transform>();
        idleWeaponList = new List<Transform>();
        easterEggList = new List<Transform>();
        goldenEggList = new List<Transform>();
        tentList = new List<Transform>();
        easterTreeList = new List<Transform>();
        easterWallList = new List<Transform>();

        // Each loop creates one prefab kind as many times as its count, and a count of zero
        // creates none. All four tree kinds share treeList, so placement treats them alike.
        for (int i = 0; i < Values.Instance.YellowTreeCount; i++)
        {
            treeList.Add(Instantiate(treeThreePrefab, initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.GreenTreeCount; i++)
		{
            treeList.Add(Instantiate(treeTwoPrefab, initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.BlueTreeCount; i++)
		{
            treeList.Add(Instantiate(treeOnePrefab, initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.DarkGreenTreeCount; i++)
		{
            treeList.Add(Instantiate(treeFourPrefab, initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.EasterBlueTreeCount; i++)
        {
            easterTreeList.Add(Instantiate(easterTreePrefabs[0], initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.EasterBlueSmallTreeCount; i++)
        {
            easterTreeList.Add(Instantiate(easterTreePrefabs[1], initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.EasterPurpleTreeCount; i++)
        {
            easterTreeList.Add(Instantiate(easterTreePrefabs[2], initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.EasterYellowTreeCount; i++)
        {
            easterTreeList.Add(Instantiate(easterTreePrefabs[3], initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.EasterYellowSmallTreeCount; i++)
        {
            easterTreeList.Add(Instantiate(easterTreePrefabs[4], initialPosition, Quaternion.identity, TreeContainer));
        }

		for (int i = 0; i < Values.Instance.HealthBoxCount; i++)
		{
            boxList.Add(Instantiate(healthBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));
        }

		for (int i = 0; i < Values.Instance.AmmoBoxCount; i++)
		{
            boxList.Add(Instantiate(ammoBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));
        }

		for (int i = 0; i < Values.Instance.WallCount; i++)
		{
            wallList.Add(Instantiate(wallPrefab, initialPosition, Quaternion.identity, WallContainer));
        }

        for (int i = 0; i < Values.Instance.Wall1Count; i++)
        {
            // This one instance goes into both lists, so whichever layout runs resets it and
            // places it.
            Transform ins = Instantiate(wall1Prefab, initialPosition, Quaternion.identity, WallContainer);
            wallList.Add(ins);
            easterWallList.Add(ins);
        }

        for (int i = 0; i < Values.Instance.Wall2Count; i++)
        {
            wallList.Add(Instantiate(wall2Prefab, initialPosition, Quaternion.identity, WallContainer));
        }

        for (int i = 0; i < Values.Instance.Wall3Count; i++)
        {
            wallList.Add(Instantiate(wall3Prefab, initialPosition, Quaternion.identity, WallContainer));
        }

        for (int i = 0; i < Values.Instance.Wall4Count; i++)
        {
            wallList.Add(Instantiate(wall4Prefab, initialPosition, Quaternion.identity, WallContainer));
        }

        for (int i = 0; i < Values.Instance.CampFireCount; i++)
		{
            wallList.Add(Instantiate(campFirePrefab, initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.RockCount; i++)
		{
            wallList.Add(Instantiate(rockPrefab, initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.EasterFlowerCount; i++)
        {
            easterWallList.Add(Instantiate(easterWallPrefabs[0], initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.EasterBunnyStatueCount; i++)
        {
            easterWallList.Add(Instantiate(easterWallPrefabs[1], initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.EasterEggStatueCount; i++)
        {
            easterWallList.Add(Instantiate(easterWallPrefabs[2], initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.EasterWellCount; i++)
        {
            easterWallList.Add(Instantiate(easterWallPrefabs[3], initialPosition, Quaternion.identity, WallContainer));
        }

		for (int i = 0; i < Values.Instance.BlueTentCount; i++)
		{
            tentList.Add(Instantiate(blueTentPrefab, initialPosition, Quaternion.identity, TentContainer));
        }

		for (int i = 0; i < Values.Instance.GreenTentCount; i++)
		{
            tentList.Add(Instantiate(greenTentPrefab, initialPosition, Quaternion.identity, TentContainer));
        }

		for (int i = 0; i < Values.Instance.RedTentCount; i++)
		{
            tentList.Add(Instantiate(redTentPrefab, initialPosition, Quaternion.identity, TentContainer));
        }

        for (int i = 0; i < Values.Instance.EasterEggCount; i++)
        {
            Transform ins = Instantiate(easterEggPrefab, initialPosition, Quaternion.identity, EggContainer);
            // Random.Range with int arguments excludes the maximum, so any index from 0 to Length
            // - 1 can be picked.
            ins.GetComponent<SpriteRenderer>().sprite = eggsVisuals[Random.Range(0, eggsVisuals.Length)];
            easterEggList.Add(ins);
        }

        for (int i = 0; i < Values.Instance.GoldenEggCount; i++)
        {
            Transform ins = Instantiate(goldenEggPrefab, initialPosition, Quaternion.identity, EggContainer);
            goldenEggList.Add(ins);
        }

        // Random.Range(1, len) yields 1 to len - 1, so MeleeWeapons[0] is never chosen. With 5
        // enum names, for example, indices 1 to 4 are possible.
        int len = System.Enum.GetNames(typeof(MeleeWeaponType)).Length;
        for (int i = 0; i < Values.Instance.MeleeWeaponCount; i++)
        {
            IdleMeleeWeapon idleWeapon = Instantiate(idleMeleeWeaponPrefab, initialPosition, Quaternion.identity, MeleeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            //Set A Random Weapon
            idleWeapon.SetData(GameManager.Instance.MeleeWeapons[Random.Range(1, len)]);
        }

		// Each range weapon kind gets its own loop, with data from GetRangeWeapon for that fixed
		// type. Melee weapons, by contrast, get a random type.
		for (int i = 0; i < Values.Instance.LaserCount; i++)
		{
            IdleRangeWeapon idleWeapon = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Laser));
        }

        for (int i = 0; i < Values.Instance.FlameCount; i++)
        {
            IdleRangeWeapon idleWeapon = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Flame));
        }

        for (int i = 0; i < Values.Instance.MiniGunCount; i++)
        {
            IdleRangeWeapon idleWeapon = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.MiniGun));
        }

        for (int i = 0; i < Values.Instance.ShotGunCount; i++)
        {
            IdleRangeWeapon idleWeapon = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.ShotGun));
        }

        for (int i = 0; i < Values.Instance.TripleCount; i++)
        {
            IdleRangeWeapon idleWeapon = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(idleWeapon.transform);
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Triple));
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Returns at once. OnComplete runs only after every placed group is done, which can take
    /// several frames.
    /// </summary>
    public void CreateMap(System.Action OnComplete)
    {
        StartCoroutine(CreateMapRoutine(OnComplete));
    }

    private IEnumerator CreateMapRoutine(System.Action OnComplete)
    {
        // The slices that are not awaited where they start are awaited before OnComplete.
        List<Coroutine> slices = new List<Coroutine>();

        // Moves last round's objects off the map before any placement starts.
        ResetPositions(treeList);
        ResetPositions(boxList);
        ResetPositions(wallList);
        ResetPositions(idleWeaponList);
        ResetPositions(easterEggList);
        ResetPositions(goldenEggList);
        ResetPositions(tentList);
        ResetPositions(easterTreeList);
        ResetPositions(easterWallList);
        DeathIconPool.Instance.ResetIcons();

        // Refreshes the range weapons' data; idle melee weapons carry no IdleRangeWeapon and are skipped.
        ResetRangeWeaponsData();
        PowerUpPool.Instance.ResetPool();

        // An event match with Easter on ("1" or "true" in any case, as the menu reads it) gets the
        // Easter layout; any other match gets the plain one.
        if (ClownEvents.Instance != null && ClownEvents.Instance.EventMap.Count > 0 && GameManager.Instance.EventPlay
            && ClownEvents.Instance.EventMap.ContainsKey("Easter") && (ClownEvents.Instance.EventMap["Easter"].Equals("1") || ClownEvents.Instance.EventMap["Easter"].ToLower().Equals("true")))
        {
            mapGround.sprite = grounds[1];
            // Integer division splits each group: 10 trees give indices 0-2, 3-5 and 6-9.
            // StartCoroutine runs a slice up to its first yield. A slice yields only when a spot
            // is taken, so a slice that never hits a taken spot finishes inside the StartCoroutine
            // call.
            slices.Add(StartCoroutine(LocateObjectsRoutine(easterTreeList, 0, easterTreeList.Count / 3, 6, 1 << GameLayers.Tree.Value)));
            slices.Add(StartCoroutine(LocateObjectsRoutine(easterTreeList, easterTreeList.Count / 3, 2 * easterTreeList.Count / 3, 6, 1 << GameLayers.Tree.Value)));
            yield return StartCoroutine(LocateObjectsRoutine(easterTreeList, 2 * easterTreeList.Count / 3, easterTreeList.Count, 6, 1 << GameLayers.Tree.Value));

            // Walls test only the Wall layer, so they avoid each other but not trees. The first
            // half of the walls uses radius 3 and the second half uses radius 2.
            slices.Add(StartCoroutine(LocateObjectsRoutine(easterWallList, 0, easterWallList.Count / 2, 3, 1 << GameLayers.Wall.Value)));
            yield return StartCoroutine(LocateObjectsRoutine(easterWallList, easterWallList.Count / 2, easterWallList.Count, 2, 1 << GameLayers.Wall.Value));

            // Easter eggs keep 4 units clear of anything on the Box layer.
            slices.Add(StartCoroutine(LocateObjectsRoutine(easterEggList, 0, easterEggList.Count / 2, 4, 1 << GameLayers.Box.Value)));
            yield return StartCoroutine(LocateObjectsRoutine(easterEggList, easterEggList.Count / 2, easterEggList.Count, 4, 1 << GameLayers.Box.Value));
        }
		else
		{
            mapGround.sprite = grounds[0];
            slices.Add(StartCoroutine(LocateObjectsRoutine(treeList, 0, treeList.Count / 3, 6, 1 << GameLayers.Tree.Value)));
            slices.Add(StartCoroutine(LocateObjectsRoutine(treeList, treeList.Count / 3, 2 * treeList.Count / 3, 6, 1 << GameLayers.Tree.Value)));
            yield return StartCoroutine(LocateObjectsRoutine(treeList, 2 * treeList.Count / 3, treeList.Count, 6, 1 << GameLayers.Tree.Value));

            slices.Add(StartCoroutine(LocateObjectsRoutine(wallList, 0, wallList.Count / 2, 3, 1 << GameLayers.Wall.Value)));
            yield return StartCoroutine(LocateObjectsRoutine(wallList, wallList.Count / 2, wallList.Count, 2, 1 << GameLayers.Wall.Value));
        }

        // Tents run after trees and walls and test a 12-unit radius against both layers. << binds
        // tighter than |, so the mask is the two layer bits ORed together.
        slices.Add(StartCoroutine(LocateObjectsRoutine(tentList, 0, tentList.Count / 2, 12, 1 << GameLayers.Wall.Value | 1 << GameLayers.Tree.Value)));
        yield return StartCoroutine(LocateObjectsRoutine(tentList, tentList.Count / 2, tentList.Count, 12, 1 << GameLayers.Wall.Value | 1 << GameLayers.Tree.Value));

        PowerUpPool.Instance.SpreadOnMap();

        // Boxes keep 4 units from boxes and walls. The idle weapons below also avoid other
        // weapons, with a radius of 3.
        slices.Add(StartCoroutine(LocateObjectsRoutine(boxList, 0, boxList.Count / 2, 4, 1 << GameLayers.Box.Value | 1 << GameLayers.Wall.Value)));
        yield return StartCoroutine(LocateObjectsRoutine(boxList, boxList.Count / 2, boxList.Count, 4, 1 << GameLayers.Box.Value | 1 << GameLayers.Wall.Value));

        slices.Add(StartCoroutine(LocateObjectsRoutine(idleWeaponList, 0, idleWeaponList.Count / 2, 3, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Wall.Value)));
        yield return StartCoroutine(LocateObjectsRoutine(idleWeaponList, idleWeaponList.Count / 2, idleWeaponList.Count, 3, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Wall.Value));

        // Slices that are still retrying run alongside the later groups until this point, so a
        // later group can be placed before an earlier slice ends.
        foreach (Coroutine slice in slices)
        {
            yield return slice;
        }

        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Places list[start] through list[end - 1]. An empty range, where start equals end, finishes
    /// without yielding.
    /// </summary>
    private IEnumerator LocateObjectsRoutine(List<Transform> list, int start, int end, float radius, int mask)
    {
        Vector2 tempPos;
        int count;
        for (int i = start; i < end; i++)
        {
            tempPos = GameManager.Instance.GetRandomPosition(8);
            count = 0;
            Collider2D col;
			do
			{
                count++;
                col = Physics2D.OverlapCircle(tempPos, radius, mask);
            }
            while (count < 20 && col != null);

            if (col == null)
            {
                list[i].position = tempPos;
                // With int arguments, Random.Range(0, 360) gives whole degrees from 0 to 359.
                list[i].rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
            }
            else
            {
                // Decrementing i makes the loop's i++ retry the same object with a new random
                // position after a one-frame wait. Retries have no limit, so the slice keeps
                // running until every object in its range finds room.
                i--;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs the same overlap test as LocateObjectsRoutine for a single transform. It waits one
    /// frame after each rejected spot and leaves through break once the object is placed.
    /// </summary>
    private IEnumerator LocateObjectRoutine(Transform trans, float radius, int mask)
    {
        Vector2 tempPos;
		while (true)
		{
            tempPos = GameManager.Instance.GetRandomPosition(8);
            int count = 0;
            {
                Collider2D col;
                do
                {
                    count++;
                    col = Physics2D.OverlapCircle(tempPos, radius, mask);
                }
                while (count < 20 && col != null);
                if (col == null)
                {
                    trans.position = tempPos;
                    trans.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                    break;
                }
            }

            yield return null;
        }
    }

    public void ReturnObject(Transform obj)
    {
        // Parking makes the object count as unused again. A parked golden egg becomes available to
        // LocateAnGoldenEgg.
        obj.position = initialPosition;
    }

	public void ReturnMeleeWeapon(IdleMeleeWeapon weapon)
	{
        // In Death mode the weapon gets fresh data for its type and goes straight back on the map,
        // checking boxes and weapons within 6 units but not walls. In other modes it stays parked
        // until the next CreateMap.
        if (GameManager.Instance.Mode == GameMode.Death)
        {
            weapon.Data = GameManager.Instance.GetMeleeWeapon(weapon.Data.type);

            StartCoroutine(LocateObjectRoutine(weapon.transform, 6, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
		else
		{
            weapon.transform.position = initialPosition;
        }
    }

	public void ReturnRangeWeapon(IdleRangeWeapon weapon)
	{
		// Same rule as ReturnMeleeWeapon, using range weapon data.
		if (GameManager.Instance.Mode == GameMode.Death)
		{
            weapon.Data = GameManager.Instance.GetRangeWeapon(weapon.Data.type);

            StartCoroutine(LocateObjectRoutine(weapon.transform, 6, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
		else
		{
            weapon.transform.position = initialPosition;
        }
    }

	public void ReturnBox(Transform box)
	{
		// In Death mode the box respawns at once, with a 5-unit check against boxes and weapons.
		if (GameManager.Instance.Mode == GameMode.Death)
		{
            StartCoroutine(LocateObjectRoutine(box, 5, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
		else
		{
            box.position = initialPosition;
        }
	}

	private void ResetPositions(List<Transform> list)
	{
		for (int i = 0, count = list.Count; i < count; i++)
		{
            list[i].position = initialPosition;
        }
    }

	private void ResetRangeWeaponsData()
	{
		for (int i = 0; i < idleWeaponList.Count; i++)
		{
			IdleRangeWeapon weapon = idleWeaponList[i].GetComponent<IdleRangeWeapon>();
			if (weapon != null)
				weapon.SetData(GameManager.Instance.GetRangeWeapon(weapon.Data.type));
		}
    }

    public void LocateAnGoldenEgg(Vector3 pos)
    {
        // The first golden egg still at the parking point is free. The cast gives z = 0, matching
        // the eggs' starting position, and Unity's Vector3 == allows a tiny tolerance.
        Transform trans = goldenEggList.Where(g => g.position == (Vector3)initialPosition).FirstOrDefault();
		// When every golden egg is already on the map, the call does nothing.
		if (trans != null)
		{
            trans.position = pos;
            trans.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        }
	}
}
