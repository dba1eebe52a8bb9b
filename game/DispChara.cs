/*
 * Animates a small character sprite for the current stage. When App.stage changes, it loads that
 * stage's normal and tap frame lists. When App.isTapClock is set, it switches to the tap frames
 * for tapAnimTime seconds and spawns a mini_serif child. Both animations cycle frames on a shared
 * timer.
 */
using UnityEngine;

public class DispChara : MonoBehaviour {

    SpriteRenderer sr;
    int stage = -1;
    public float animTimer;
    public float animChangeTime;
    public float animTapChangeTime;
    public float tapAnimTimer;
    public float tapAnimTime;
    public int animCnt;
    public int status;
    Sprite[] normalSprite;
    Sprite[] tapSprite;

    /// <summary>
    /// Entries are indexed by stage-1, so stage must be 1 to 10. Each entry ends with a comma, and
    /// the empty piece after it is dropped by the Length-1 loops.
    /// </summary>
    string[] normal = new string[]{
        "Image/mini_chara/mini_chara_1_1,Image/mini_chara/mini_chara_1_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_2_1,Image/mini_chara/mini_chara_2_2,",
        "Image/mini_chara/mini_chara_1_1,Image/mini_chara/mini_chara_1_2,",
        "Image/mini_chara/mini_chara_1_1,Image/mini_chara/mini_chara_1_2,",
    };

    string[] taps = new string[]{
        "Image/mini_chara/mini_chara_1_3,Image/mini_chara/mini_chara_1_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_2_3,Image/mini_chara/mini_chara_2_4,",
        "Image/mini_chara/mini_chara_1_3,Image/mini_chara/mini_chara_1_4,",
        "Image/mini_chara/mini_chara_1_3,Image/mini_chara/mini_chara_1_4,"
    };

    void Start () {
        sr = GetComponent<SpriteRenderer>();
        status = 0;
        animCnt = 0;
    }
    
    void Update () {
        // Because stage starts at -1, the first Update always loads the sprites.
        if(stage != VelriNex.App.stage){
            stage = VelriNex.App.stage;
            string[] split = normal[VelriNex.App.stage-1].Split(","[0]);
            // For example, "a,b," splits into three pieces, so the array holds two sprites.
            normalSprite = new Sprite[split.Length - 1];
            for(int i = 0 ; i < split.Length - 1 ; i++){
                normalSprite[i] = Resources.Load<Sprite>(split[i]);
            }
            split = taps[VelriNex.App.stage-1].Split(","[0]);
            tapSprite = new Sprite[split.Length - 1];
            for(int i = 0 ; i < split.Length - 1 ; i++){
                tapSprite[i] = Resources.Load<Sprite>(split[i]);
            }
            animCnt = 0;
        }
        // A tap restarts the tap animation only when none is running. The balloon is spawned
        // either way, and the flag is cleared below while the tap timer runs.
        if(VelriNex.App.isTapClock){
            if(tapAnimTimer <= 0){
                status = 1;
                animCnt = 0;
                tapAnimTimer = tapAnimTime;
            }
            // Parented to this object so the balloon follows the character.
            GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/mini_serif"));
            obj.transform.position = transform.position;
            obj.transform.SetParent(transform);
        }

        if(tapAnimTimer > 0){
            VelriNex.App.isTapClock = false;
            tapAnimTimer -= Time.deltaTime;
            if(tapAnimTimer <= 0){
                status = 0;
            }
        }

        // Frames advance once the timer passes the change time for the current status, and animCnt
        // wraps. Both lists hold two frames here, so animCnt stays in range when status returns to
        // 0 without a reset.
        animTimer += Time.deltaTime;
        if(status == 0){
            if(animChangeTime < animTimer){
                animTimer = 0;
                sr.sprite = normalSprite[animCnt];
                animCnt++;
                if(animCnt>=normalSprite.Length){
                    animCnt = 0;
                }
            }
        }else{
            if(animTapChangeTime < animTimer){
                animTimer = 0;
                sr.sprite = tapSprite[animCnt];
                animCnt++;
                if(animCnt>=tapSprite.Length){
                    animCnt = 0;
                }
            }
        }
    }
}
