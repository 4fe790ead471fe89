/*
 * Builds one floor slab at runtime: it stretches the ground to the requested width, tiles the
 * background across it, may scatter decorative items and a coin, moves the side walls to the two
 * edges and switches walls or ground on and off by block type. PlatformerGenerator sets size,
 * noType, type and isCheckPoint right after Instantiate, and Start reads them later, before the
 * slab's first frame. Start also reads the generator's current mode and level and GameManager's
 * groundWidth. While enabled, each PlayerUp event makes the slab destroy itself once it has fallen
 * below the camera view.
 */
using UnityEngine;

public class PlatformerCreator : MonoBehaviour {
    /// <summary>
    /// Sets which side pieces checkType leaves active: FULL keeps both walls, LEFT and RIGHT keep
    /// only that wall, EMPTY keeps neither, and FULLLEFT and FULLRIGHT keep only that wall and hide
    /// the ground too.
    /// </summary>
    public enum blockType {FULL, LEFT, RIGHT, EMPTY, FULLLEFT, FULLRIGHT}
    GameObject[] itemBackGround;
    public GameObject ground;
    public GameObject wallLeft;
    public GameObject wallRight;
    public GameObject background;
    /// <summary>
    /// Slab width in world units; the wall spacing, ground scale and number of background tiles all
    /// derive from it.
    /// </summary>
    public float size;
    public int numOfTrap = 4;
    /// <summary>
    /// 1 for a regular slab, 2 for the shorter randomly scaled variant; only 1 gets decorative
    /// items.
    /// </summary>
    public int noType = 1;
    public bool isCheckPoint;
    /// <summary>
    /// Overwritten in Start from GameManager, so an inspector value here has no effect.
    /// </summary>
    public float widthGround;
    public float scaleAmmount;
    public blockType type;

    /// <summary>
    /// The matching removal in OnDisable keeps a disabled or destroyed slab off the static event.
    /// </summary>
    void OnEnable(){
        PlayerController.PlayerUp += DestroySelf;

        }

    void OnDisable(){
        PlayerController.PlayerUp -= DestroySelf;

        }

	// Use this for initialization
	void Start () {
        widthGround = GameManager.Instance.groundWidth;
            // Ground x scale is the slab width measured in ground widths, e.g. size 33 and
            // groundWidth 3 give 11.
            scaleAmmount = (size / widthGround);
          
            if(noType == 1)
            { 
                ground.transform.localScale = new Vector3(scaleAmmount, 1, 1);
            }else if(noType == 2)
            { 
                // Variant 2 ignores size here: its scale x is random in 1.5 to 2.5 and the ground
                // shifts right by 0.5 to 1 unit, while the walls below are still placed from size.
                ground.transform.localScale = new Vector3(Random.Range(1.5f, 2.5f), 1, 1);
                ground.transform.localPosition = new Vector3(ground.transform.localPosition.x + (Random.Range(0.5f, 1f)), ground.transform.localPosition.y, ground.transform.localPosition.z);
            }
            if (PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.NORMAL || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
            { 
                CreateBackgroundTile();

                // Items are skipped on variant 2 and on checkpoint slabs.
                if (noType == 1 && !isCheckPoint)
                {
                    CreateItem();
            }
            }
            else
            { 
                CreateBackgroundTile();
                // Any other mode (NEW) tints the ground dark red.
                ground.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.03f, 0.01f);
            }


        // Walls keep their own height and depth; only x moves to ±size/2 from the slab's center.
        wallLeft.transform.position = new Vector3(transform.position.x - (size / 2), wallLeft.transform.position.y, wallLeft.transform.position.z);
        wallRight.transform.position = new Vector3(transform.position.x + (size / 2), wallRight.transform.position.y, wallRight.transform.position.z);
        // Wall and ground visibility is applied after all the scaling and positioning above.
        checkType();
    }
   
	void DestroySelf() {
        Vector3 temp = transform.position;
        Vector3 screenPosition = Camera.main.WorldToViewportPoint(temp);
        // Viewport y below -0.1 means the slab's center is more than a tenth of the view height
        // below the bottom edge; higher slabs survive the event.
        if(screenPosition.y < -0.1f)
        { 
            Destroy(gameObject);
        }
        
    }  

    void CreateItem()
    {
        itemBackGround = PlatformerGenerator.Instance.itemBackGround;
        float widthTemp = GameManager.Instance.groundWidth;
        // num is the whole number of ground widths in the slab and the loop runs num/2 times, e.g.
        // size 33 and width 3 give 11, so 5 steps per side.
        int num = (int)(size / widthTemp);
        // Two cursors start half a ground width either side of the center and move outwards one
        // ground width per step, so items land on cell centers at the slab's height.
        Vector3 temp = new Vector3(transform.position.x - (widthTemp / 2f), transform.position.y, transform.position.z);
        Vector3 temp2 = new Vector3(transform.position.x + (widthTemp / 2f), transform.position.y, transform.position.z);
        Vector3 tempBlock = new Vector3(widthTemp, 0, 0);

        for (int i = 0; i < num / 2; i++)
        { 
            // Each step has a 40% chance of one item, placed on the left or right cursor with
            // equal odds; itemBackGround must be non-empty for this branch.
            if(Random.value < 0.4f)
            { 
                int tile = Random.Range(0, itemBackGround.Length);
                if(Random.value < 0.5f)
                { 
                GameObject item = Instantiate(itemBackGround[tile], temp, Quaternion.identity);
                    item.transform.parent = transform;
                }
                else
                { 
                GameObject item = Instantiate(itemBackGround[tile], temp2, Quaternion.identity);
                    item.transform.parent = transform;
                }
            }

            temp -= tempBlock;
            temp2 += tempBlock;
        }
    }
    void CreateBackgroundTile() //background
    {
        // Coins appear only from level 3 on, with probability coinFrequency per slab; x stays one
        // ground width inside each edge and y is half a ground width above the center minus 0.2.
        if(PlatformerGenerator.Instance.level > 2)
        { 
        float ran2 = Random.value;

            if(ran2 < GameManager.Instance.coinFrequency)
            {Vector3 tempCoin = new Vector3(transform.position.x + Random.Range(-size / 2 + widthGround, size / 2 - widthGround), transform.position.y + widthGround / 2 - 0.2f, transform.position.z);
         GameObject coin = Instantiate(PlatformerGenerator.Instance.coin, tempCoin, Quaternion.identity);
                coin.transform.parent = transform;
             }

        }
        int k = 0;
        // size1 is the background sprite's width; the scene's own background object becomes the
        // first left tile and one clone the first right tile, meeting at the center.
        float size1 = background.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        int numOfTileLeft = (int)(size / size1);
        Vector3 temp = new Vector3(transform.position.x - (size1 / 2f), background.transform.position.y, background.transform.position.z);
        Vector3 temp2 = new Vector3(transform.position.x + (size1 / 2f), background.transform.position.y, background.transform.position.z);
        background.transform.position = temp;
        GameObject tile1 = Instantiate(background, temp2, Quaternion.identity);
        tile1.transform.parent = transform;
        // In steel mode both center tiles get random sprites from the steel array.
        if(PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.NEW)
        { 
        int tile = Random.Range(0, (PlatformerGenerator.Instance.steel.Length));
        tile1.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[tile];
        tile = Random.Range(0, (PlatformerGenerator.Instance.steel.Length));
        background.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[tile];
        }

        Vector3 temp3 = new Vector3(size1, 0, 0);
        k = 2;
        for (int i = 0; i < (numOfTileLeft / 2 - 1); i++)
        {
            // Stops once the tiles already placed cover more than size. Worked: size 33 and size1
            // 4 give numOfTileLeft 8, so three iterations, ending with k at 8 tiles covering 32
            // units.
            if( (i * 2 * size1 + 2 * size1) > size )
                break;

            temp -= temp3;
            temp2 += temp3;
            GameObject tileL = Instantiate(background, temp, Quaternion.identity);
            tileL.transform.parent = transform;
            GameObject tileR = Instantiate(background, temp2, Quaternion.identity);
            tileR.transform.parent = transform;
            k += 2;
            // Checkpoint slabs keep plain tiles; otherwise NORMAL and BRIDGE give each pair a 40%
            // chance that one of its two tiles shows a window, and other modes give both tiles
            // random steel sprites.
            if (!isCheckPoint)
            {
                if(PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.NORMAL || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
            { 
                if (Random.value < 0.4)
                {
                    if (Random.value < 0.5)
                    {
                        tileL.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.windowSprite;
                    }
                    else
                    {
                        tileR.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.windowSprite;
                    }
                }
            }
            else
            {
                int tile2 = Random.Range(0, (PlatformerGenerator.Instance.steel.Length));
                tileL.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[tile2];
                tile2 = Random.Range(0, (PlatformerGenerator.Instance.steel.Length));
                tileR.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[tile2];
            }
            }
        }

        if(PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.NORMAL || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
        {
            // size2 is the width left on each side after k full tiles. Continuing the example, (33
            // - 32) / 2 = 0.5, so each end gets a tile scaled to 0.125 centered size1/2 + size2/2
            // beyond the last tile, covering -16.5 to -16 on the left.
            float size2 = (size - k * size1) / 2f;
            temp3 = new Vector3(size1 / 2f + size2 / 2f, 0, 0);
            temp -= temp3;
            temp2 += temp3;
            GameObject half = Instantiate(background, temp, Quaternion.identity);
            half.transform.parent = transform;
            half.transform.localScale = new Vector3(size2 / size1, 1, 1);
            GameObject half1 = Instantiate(background, temp2, Quaternion.identity);
            half1.transform.parent = transform;
            half1.transform.localScale = new Vector3(size2 / size1, 1, 1);
        }
    
    }
    void checkType()
    {
        // Each case sets both walls; only FULLLEFT and FULLRIGHT touch the ground, and only to
        // hide it.
        switch(type)
        {   case blockType.FULL:
                wallLeft.SetActive(true);
                wallRight.SetActive(true);
                break;
            case blockType.LEFT:
                wallLeft.SetActive(true);
                wallRight.SetActive(false);
                break;
            case blockType.RIGHT:
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;
            case blockType.EMPTY:
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;
            case blockType.FULLLEFT:
                wallLeft.SetActive(true);
                ground.SetActive(false);
                wallRight.SetActive(false);
                break;
            case blockType.FULLRIGHT:
                wallLeft.SetActive(false);
                ground.SetActive(false);
                wallRight.SetActive(true);
                break;
            default:
                Debug.Log("NOTHING");
                break;


        }
    }
    void CreateTrap()
    {
        // With probability difficulty the slab becomes a trap and numOfTrap counts up: 40% hides
        // the left wall, 40% the right, 20% both; otherwise the count resets to zero.
        float ran = Random.value;
        if ( ran < GameManager.Instance.difficulty)
        {
            numOfTrap++;
            ran = Random.value;
            if (ran < 0.4)
            {
                wallLeft.SetActive(false);
            }
            else if (ran < 0.8)
            {
                wallRight.SetActive(false);
            }
            else
            {
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
            }
        }
        else
        {
            numOfTrap = 0;
        }
    }
/// <summary>
/// Hides the background renderer and replaces it with copies of its sprite laid leftwards from this
/// object's position, spaced by the sprite's width divided by this object's scale.
/// </summary>
void RepeatSpriteBoundary() {
            //Reference to sprite renderer
        SpriteRenderer sr = background.GetComponent<SpriteRenderer>();
            //Cache scale of the Sprite
        Vector2 size = new Vector2(sr.bounds.size.x / transform.localScale.x , sr.bounds.size.y / transform.localScale.y );
        GameObject tempGO = new GameObject();
            //Add Sprite renderer to that game object
        SpriteRenderer cloneSR = tempGO.AddComponent<SpriteRenderer>();
            //Set the position of clone object 
        tempGO.transform.position = transform.position;
            //Set the sprite to clone one
        cloneSR.sprite = sr.sprite;
        GameObject clone;
        // The copy count is the sprite's height rounded, minus one; the template object stays at
        // the start position as the first copy.
        for (int i = 1; i < Mathf.Round(sr.bounds.size.y); i++)
        {
            clone = Instantiate(tempGO);
            clone.transform.position = transform.position - new Vector3(size.x, 0, 0) * i;
            clone.transform.parent = transform;
        }
        tempGO.transform.parent = transform;
        sr.enabled = false;
    }

                
}
