/*
 * Spawns platforms upward as the camera climbs, choosing between regular slabs, bridge runs,
 * prefab sections and a steel mode, and positions two worker objects and a crane for steel
 * sections. Update picks the mode from the level counter, then, when the camera is within half a
 * screen of topPos, calls one builder. Builders instantiate prefabs, set PlatformerCreator fields
 * before the slab's Start runs, advance topPos and raise the level. topPos, level, mode and
 * numOfTrap are shared by all builders. Slabs read mode, level and sprites through Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlatformerGenerator : MonoBehaviour {
    public enum StructureMode {NORMAL, NEW, BRIDGE}
    /// <summary>
    /// Set in Awake; a later instance destroys the earlier one's GameObject and takes over.
    /// </summary>
    public static PlatformerGenerator Instance { get; private set; }

    /// <summary>
    /// Width given to each new regular slab; Nextlevel drifts it randomly within sizeMin to
    /// sizeMax.
    /// </summary>
    public float platformerSize = 33f;
    public float sizeMax = 35;
    public float sizeMin = 15;
    public bool isCamFollowMode = false;
    public GameObject platformer;
    public GameObject platformer2;
    public GameObject bridge;
    public GameObject[] platformManual;
    public GameObject[] itemBackGround;
    public GameObject coin;
    /// <summary>
    /// True while a builder runs; Update skips building while it is set.
    /// </summary>
    [HideInInspector] public bool isCreated = false;
    /// <summary>
    /// Position of the most recently placed top platform; each builder places its next piece
    /// relative to it.
    /// </summary>
    [HideInInspector] public Vector3 topPos;
    /// <summary>
    /// Latch that stops the level-ending-in-1 mode switch from firing again on every frame of the
    /// same level; cleared on multiples of 10.
    /// </summary>
    [HideInInspector] public bool isNewMode = false;
    [HideInInspector] public Camera cam;
    public GameObject crane;
    public GameObject leftWorker;   
    public GameObject rightWorker;
    public GameObject levelCanvas;
    LineRenderer rightWorkerLine;
    LineRenderer leftWorkerLine;
    [HideInInspector] public int typeBlock = 1; //1 or 2
    /// <summary>
    /// Count of consecutive trap slabs, compared with GameManager's maxConsecutiveTrap.
    /// </summary>
    [HideInInspector] public int numOfTrap = 4;
    [HideInInspector] public int level = 1;
    /// <summary>
    /// Copy of platformerSize taken when steel mode starts, so all steel slabs share that width.
    /// </summary>
    float sizesteelMode;
    /// <summary>
    /// Steel mode starts at this level and every levelSteelModeStep levels after it, e.g. 11, 41,
    /// 71 with the defaults.
    /// </summary>
    public int levelSteelMode = 11;
    public int levelSteelModeStep = 30;

    public StructureMode mode;
    public Sprite checkPoint;
    public Sprite[] steel;
    public Sprite windowSprite;

    void OnEnable(){
        // Each hit event from the player raises one worker.
        PlayerController.HitNewLeft += LeftMove;
        PlayerController.HitNewRight += RightMove;

        }

    void OnDisable(){
        PlayerController.HitNewLeft -= LeftMove;
        PlayerController.HitNewRight -= RightMove;

        }

	// Use this for initialization
	void Start () {
        cam = Camera.main;
        rightWorkerLine = rightWorker.GetComponent<LineRenderer>();
        leftWorkerLine = leftWorker.GetComponent<LineRenderer>();
    }

    void LeftMove()
    {
        StartCoroutine(LeftUp());
    }
    IEnumerator LeftUp()
    {
        float heightWall = GameManager.Instance.groundWidth;
        Vector3 positionNext;
        // Left worker's target: if the right worker is higher, match its height plus 0 to 2 ground
        // widths; otherwise climb 1 to 3 ground widths from its own height, since int Random.Range
        // excludes the upper bound.
        if (rightWorker.transform.position.y > leftWorker.transform.position.y)
        {
            int tempNum = UnityEngine.Random.Range(0, 3);
            positionNext = new Vector3(leftWorker.transform.position.x, rightWorker.transform.position.y + heightWall * tempNum, leftWorker.transform.position.z);
        }
        else
        {
            int tempNum = UnityEngine.Random.Range(1, 4);
            positionNext = new Vector3(leftWorker.transform.position.x, leftWorker.transform.position.y + heightWall * tempNum, leftWorker.transform.position.z);
        }

        // The target is capped one ground width below the crane.
        if (positionNext.y > crane.transform.position.y - heightWall)
        {
            positionNext = new Vector3(positionNext.x, crane.transform.position.y - heightWall, positionNext.z);
        }

        float time = 0.8f;
        float t = 0;
        // For 0.8 seconds the worker moves at most 0.8 units per frame, so a far target may not be
        // reached before the coroutine ends.
        while (t < time)
        {
            t += Time.deltaTime;
            leftWorker.transform.position = Vector3.MoveTowards(leftWorker.transform.position, positionNext, 0.8f);
            yield return null;
        }
    }

    void RightMove()
    {
        StartCoroutine(RightUp());
    }
    IEnumerator RightUp()
    {
        float heightWall = GameManager.Instance.groundWidth;
        Vector3 positionNext;
        // Mirror of LeftUp with the workers' roles swapped.
        if (rightWorker.transform.position.y < leftWorker.transform.position.y)
        {
            int tempNum = UnityEngine.Random.Range(0, 3);
            positionNext = new Vector3(rightWorker.transform.position.x, leftWorker.transform.position.y + heightWall * tempNum, rightWorker.transform.position.z);
        }
        else
        {
            int tempNum = UnityEngine.Random.Range(1, 4);
            positionNext = new Vector3(rightWorker.transform.position.x, rightWorker.transform.position.y + heightWall * tempNum, rightWorker.transform.position.z);
        }

        if (positionNext.y > crane.transform.position.y - heightWall)
        {
            positionNext = new Vector3(positionNext.x, crane.transform.position.y - heightWall, positionNext.z);
        }

        float time = 0.8f;
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            rightWorker.transform.position = Vector3.MoveTowards(rightWorker.transform.position, positionNext, 0.8f);
            yield return null;
        }
    }
	// Update is called once per frame
	void Update () {
        LineDraw();
        // Checked every frame in this order, so multiples of 10 always revert to NORMAL and clear
        // the latch, and steel mode wins over the ending-in-1 switch, e.g. at level 11 with the
        // defaults.
        if(level % 10 == 0)
        { 
            mode = StructureMode.NORMAL;
            isNewMode = false;
        }
        else if(level == levelSteelMode || (level - levelSteelMode) % levelSteelModeStep == 0)
        { 
                // This branch runs on every frame while the level stays on a steel level,
                // repositioning workers and crane each time.
                sizesteelMode = platformerSize;
                isNewMode = true;
                SteelModeCreate();
        }      
        else if (level % 10 == 1 && level > 9 && !isNewMode)
        {
            isNewMode = true;
            int temp = Random.Range(1, 4);
            if (temp == 1)
            {
                mode = StructureMode.BRIDGE;

            }
            else if (temp == 2)
            {
               CreateManual();
            }

        }

        if (isCreated == false)
        {
        // ver is the visible height, so building starts once the camera center is within half of
        // it of topPos.
        float ver = 2.0f * cam.orthographicSize;
            if (Mathf.Abs(cam.transform.position.y - topPos.y) < ver/2)  
            { 
                if(mode == StructureMode.NORMAL)
                { 
            CreatePlatformer();
            }
            else if(mode == StructureMode.BRIDGE)
            {
                CreateBridge();
            }
            else
            {
                // Any other mode, NEW included, builds steel slabs.
                CreateMode2();
            }
            }
        }
	}

    /// <summary>
    /// Draws each worker's line from the worker straight up to the crane's height.
    /// </summary>
    void LineDraw()
    {

        Vector3 temp = new Vector3(rightWorker.transform.position.x, crane.transform.position.y, crane.transform.position.z);
        rightWorkerLine.SetPosition(0, rightWorker.transform.position);
        rightWorkerLine.SetPosition(1, temp);
        temp = new Vector3(leftWorker.transform.position.x, crane.transform.position.y, crane.transform.position.z);
        leftWorkerLine.SetPosition(0, leftWorker.transform.position);
        leftWorkerLine.SetPosition(1, temp);
    }
    
   
    void SteelModeCreate()
    {
        mode = StructureMode.NEW;
        float widthGroungTemp = GameManager.Instance.groundWidth;
       // Right worker goes half the steel width plus 1.5 to the right and 1.5 ground widths up,
       // the left worker to the mirrored side 3.5 up, and the crane 10.5 ground widths above
       // topPos.
       Vector3 temp = topPos + new Vector3(sizesteelMode / 2f + 1.5f, widthGroungTemp + widthGroungTemp / 2f, 0);
       rightWorker.transform.position = temp;

        temp = topPos + new Vector3(-sizesteelMode / 2f - 1.5f, widthGroungTemp * 3 + widthGroungTemp / 2f, 0);
       leftWorker.transform.position = temp;

        temp = topPos + new Vector3(0, widthGroungTemp * 10 + widthGroungTemp / 2f, 0);
        crane.transform.position = temp;
    }

    void CreateMode2()
    {
        // Builds one wall-less steel slab one ground width above the last; with mode NEW the slab
        // also tints its ground and uses steel tiles.
        isCreated = true;
        float widthGroungTemp = GameManager.Instance.groundWidth;
        Vector3 temp = topPos + new Vector3(0, widthGroungTemp, 0);
        GameObject go = Instantiate(platformer, temp, Quaternion.identity);
        go.GetComponent<PlatformerCreator>().noType = 1;
        go.GetComponent<PlatformerCreator>().size = sizesteelMode;
        go.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.EMPTY;
        topPos = go.transform.position;
        isCreated = false;
        Nextlevel();
    }
    void CreatePlatformer()
    {

    // Int Random.Range(0, 0) returns 0, so new slabs sit directly above topPos.
    float temp = Random.Range(0, 0);
        float widthGroungTemp = GameManager.Instance.groundWidth;
        isCreated = true;
        Vector3 pos = topPos + new Vector3(temp, widthGroungTemp, 0);
        // Variant 2 is possible only when a difficulty roll passes, the trap streak is below the
        // maximum, level is over 5 and not a multiple of 10; Random.Range(1, 3) then gives 1 or 2
        // with even odds.
        if (Random.value < GameManager.Instance.difficulty)
        {
            if (numOfTrap < GameManager.Instance.maxConsecutiveTrap)
            {
                if(level > 5)
                { 
                    typeBlock = Random.Range(1, 3);

                }
                else
                {
                    typeBlock = 1;
                }
            }
            else
            {
                typeBlock = 1;
            }
            if(level % 10 == 0)
            {
                typeBlock = 1;
            }
        }
        else
        {
            typeBlock = 1;
        }
        if (typeBlock== 1)
        {
            GameObject go = Instantiate(platformer, pos, Quaternion.identity);
            go.GetComponent<PlatformerCreator>().noType = 1;
            go.GetComponent<PlatformerCreator>().size = platformerSize;
            // Field changes made after Instantiate land before the new slab's Start, which reads
            // them.
            checkDifficulty(go);
            topPos = go.transform.position;
        }
        else
        {
            GameObject go = Instantiate(platformer2, pos, Quaternion.identity);
            go.GetComponent<PlatformerCreator>().noType = 2;
            go.GetComponent<PlatformerCreator>().size = platformerSize;
            checkDifficulty(go);
            topPos = go.transform.position;
        }
        Nextlevel();
        isCreated = false;
    }
    void checkDifficulty(GameObject a)

    {   
        // Variant 2 always uses its own trap table. On other levels a full streak resets numOfTrap
        // and leaves the slab's type unchanged, and a multiple of 10 makes a checkpoint.
        if(typeBlock == 2)
        { 
        CreateTrapType2(a);
        }
        else if(level % 10 != 0)
        {
            if (numOfTrap >= GameManager.Instance.maxConsecutiveTrap)
            {
                numOfTrap = 0;
            }
            else if (numOfTrap < GameManager.Instance.maxConsecutiveTrap)
            {
                CreateTrap(a);
            }
        }
        else
        {
            // Checkpoint: checkpoint sprite on the slab's background, both walls, no items, and a
            // level label near its left edge parented to the slab.
            a.GetComponent<PlatformerCreator>().background.GetComponent<SpriteRenderer>().sprite = checkPoint;
            numOfTrap = 0;
            a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.FULL;
            a.GetComponent<PlatformerCreator>().isCheckPoint = true;
            float widthGroungTemp = GameManager.Instance.groundWidth;

            GameObject go = Instantiate(levelCanvas, a.transform.position + new Vector3(-platformerSize / 2f + widthGroungTemp, widthGroungTemp / 2, 0), Quaternion.identity);
    
            Text txt = go.GetComponent<Text>();
            txt.text = level.ToString();

            go.transform.SetParent(a.transform);
        }
    }

    void CreateTrap(GameObject a)
    {
        // With probability difficulty, which Nextlevel raises, the slab is a trap: 40% RIGHT (left
        // wall off), 40% LEFT, 20% EMPTY; otherwise FULL and the streak resets.
        float ran = Random.value;
        if (ran < GameManager.Instance.difficulty)
        {
            numOfTrap++;
            ran = Random.value;
            if (ran < 0.4)
            {
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.RIGHT;

            }
            else if (ran < 0.8)
            {
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.LEFT;
            }
            else
            {
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.EMPTY;
            }
        }
        else
        {
            numOfTrap = 0;
            a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.FULL;
        }
    }

    void CreateTrapType2(GameObject a)
    {
        float ran = Random.value;
        // Variant 2 is a trap 95% of the time, and EMPTY adds 2 to the streak. The other 5% splits
        // evenly into FULL with a reset, or FULLLEFT or FULLRIGHT, which hides the ground and adds
        // 3.
        if (ran < 0.95f)
        {
            numOfTrap++;
            ran = Random.value;
            if (ran < 0.4)
            {
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.RIGHT;

            }
            else if (ran < 0.8)
            {
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.LEFT;
            }
            else
            {
                numOfTrap++;
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.EMPTY;
            }
        }
        else
        {
            ran = Random.value;
            if (ran < 0.5)
            {
                numOfTrap = 0;
                a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.FULL;
            }
            else
            {
                numOfTrap += 3;
                ran = Random.value;
                if (ran < 0.5)
                {
                    a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.FULLLEFT;
                }
                else
                {
                    a.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.FULLRIGHT;
                }
            }
        }
    }

    void Nextlevel()
    {
        level++;
        // level / 20 is integer division before the float conversion, so the drift range grows in
        // whole steps: level 45 gives ±2, and it is capped at ±4 from level 80.
        float temp = level / 20;
        temp = Mathf.Clamp(temp, 0f, 4f);
        platformerSize += Random.Range(-temp, temp);
        platformerSize = Mathf.Clamp(platformerSize, sizeMin, sizeMax);
        // Difficulty grows by 0.015 per call and feeds the trap and variant-2 probabilities.
        GameManager.Instance.difficulty += 0.015f;
        
    }

    void CreateBridge()
    {
        int direction = 1;
        
        if(UnityEngine.Random.value < 0.5f)
        { 
        direction = -1;
        }
        isCreated = true;
        float widthGroungTemp = GameManager.Instance.groundWidth;
        // The run goes left or right at random; its first bridge piece sits 15 units sideways and
        // one ground width up.
        Vector3 temp1 = topPos + new Vector3(15 * direction, widthGroungTemp, 0);
        GameObject go = Instantiate(bridge, temp1, Quaternion.identity);
        go.GetComponent<PlatformerCreator>().noType = 1;
        go.GetComponent<PlatformerCreator>().size = platformerSize;
        go.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.EMPTY;
        // Bridges raise level directly without Nextlevel, so platformerSize and difficulty stay
        // fixed during the run.
        level++;
        topPos = temp1;
        float size = platformerSize;
        for(int i = 0; i < 5; i ++)
        {
            
            float rise;
            // Each of the five further pieces rises one ground width with even odds, and each rise
            // counts as a level.
            if (UnityEngine.Random.value < 0.5f)
            {
                rise = 0;
            }
            else
            {
                rise = widthGroungTemp;
                level ++;
            }
            float ran = UnityEngine.Random.Range(-5f, 5f);
            
            // Offset is half the new width plus half the previous one plus 5, leaving a 5-unit
            // gap: previous 33 and new 35 give 17.5 + 16.5 + 5 = 39.
            temp1 = topPos + new Vector3(((platformerSize + ran) / 2f + size / 2f + 5)* direction, rise, 0);
            size = platformerSize + ran;
            GameObject go1 = Instantiate(bridge, temp1, Quaternion.identity);
            go1.GetComponent<PlatformerCreator>().noType = 1;
            go1.GetComponent<PlatformerCreator>().size = platformerSize + ran;
            go1.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.EMPTY;
            topPos = temp1;
        }
        float ran2 = UnityEngine.Random.Range(-5f, 5f);
        temp1 = topPos + new Vector3(((platformerSize + ran2) / 2f + size / 2f + 5)* direction, widthGroungTemp, 0);
        size = platformerSize + ran2;
        // The run ends on a regular slab one ground width up that keeps only the wall on the side
        // the run went towards.
        GameObject go2 = Instantiate(platformer, temp1, Quaternion.identity);
        go2.GetComponent<PlatformerCreator>().noType = 1;
        go2.GetComponent<PlatformerCreator>().size = platformerSize + ran2;
        if (direction < 0)
        { 
        go2.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.LEFT;
        }
        else
        {
            go2.GetComponent<PlatformerCreator>().type = PlatformerCreator.blockType.RIGHT;
        }
        isCreated = false;
        topPos = temp1;
        // Restores NORMAL; isNewMode stays set until the next multiple of 10.
        mode = StructureMode.NORMAL;

    }


    void CreateManual()
    {

        // Places a random prefab section one ground width above topPos; topPos then moves to its
        // highest child tagged "Ground" if that is above the current top.
        int index = Random.Range(0, platformManual.Length);

        float widthGroungTemp = GameManager.Instance.groundWidth;
        Vector3 pos = topPos + new Vector3(0, widthGroungTemp, 0);
        GameObject go = Instantiate(platformManual[index], pos, Quaternion.identity);
        Transform[] children = go.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.gameObject.tag == "Ground")
            {
                if (child.position.y > topPos.y)
                {
                    topPos = child.position;
                }
            }
        }
        // A manual section counts as nine levels.
        level += 9;
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(Instance.gameObject);
            Instance = this;
        }
    }
}
