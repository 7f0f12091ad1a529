/*
 * Draws an immediate-mode demo panel: a slider whose value sets the floor material to an equal
 * grey every frame, and a scrolling column of buttons, one per non-null prefab in Effect_List,
 * each spawning that effect at the object named "Eff_Point".
 */
using UnityEngine;

public class EffectGenerator_MagicAttack1 : MonoBehaviour
{
	public Material FloorMat;
	public float hSliderValue = 0.5f;
	GameObject Eff_Point;

    private Vector2 scrollViewVector = Vector2.zero;
    private Rect scrollViewRect = new Rect(0, 20, 170, 500);
    private Rect scrollViewAllRect = new Rect(40, 70, 100, 1000);
    public GameObject[] Effect_List;

    void Awake()
    {
        //魔法陣の場所
        Eff_Point = GameObject.Find("Eff_Point");
    }

    void Update()
    {
        //地面の明るさ調整
        if (FloorMat != null)
        {
            // The slider value goes into red, green and blue alike with alpha 1; 0.5 gives mid
            // grey.
            FloorMat.color = new Color(hSliderValue, hSliderValue, hSliderValue, 1);
        }
    }
    void OnGUI()
    {
        hSliderValue = GUI.HorizontalSlider(new Rect(170, 20, 100, 30), hSliderValue, 0.0f, 1.0f);
        GUI.Label(new Rect(170, 50, 200, 20), "FloorBrightness: " + hSliderValue);

        //エフェクトの生成
        scrollViewVector = GUI.BeginScrollView(scrollViewRect, scrollViewVector, scrollViewAllRect);
        //ボタン
        for (int i = 0; i < Effect_List.Length; i++)
        {
            if (Effect_List[i] != null)
            {
                // Button i sits at y = 70 + 40·i inside the scroll content, so the third (i = 2)
                // is at 150; null entries leave a gap.
                if (GUI.Button(new Rect(50, (70 + i * 40), 140, 30), Effect_List[i].name))
                {
                    //エフェクトの生成
                    GameObject Effec = Instantiate(Effect_List[i], Eff_Point.transform.position, Quaternion.identity) as GameObject;//生成して
                    //場所と角度調整
                    Effec.transform.rotation = Quaternion.Euler(0, 0, 0);
                    // Parenting makes the spawned effect follow Eff_Point.
                    Effec.transform.parent = Eff_Point.transform;
                }
            }
        }
        // Must pair with BeginScrollView above.
        GUI.EndScrollView();
    }

    //ここまでエフェクト生成用

}
