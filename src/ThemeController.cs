using UnityEngine;

/// <summary>
/// Colours the two piece prefabs and the background by level: the level number seeds the choice,
/// so every stage of one level keeps its theme.
/// </summary>
public class ThemeController : MonoBehaviour
{
    public static ThemeController instance;
    public MeshRenderer background;

    Color[][] themes =
    {
        new[] { new Color(.95f, .3f, .3f), new Color(1, .75f, .25f) },
        new[] { new Color(.25f, .6f, 1), new Color(.55f, .95f, 1) },
        new[] { new Color(.3f, .85f, .4f), new Color(.9f, 1, .4f) },
        new[] { new Color(.7f, .35f, .95f), new Color(1, .5f, .8f) }
    };

    Color[] backgrounds = { new Color(.1f, .1f, .2f), new Color(.2f, .1f, .15f), new Color(.1f, .2f, .15f) };

    private void Awake()
    {
        instance = this;
    }

    public void ChooseRandomThemeForOneLevel(int level)
    {
        int theme = new System.Random(level).Next(themes.Length);
        Debug.Log("theme: " + theme);
        GameController.instance.parca.GetComponent<MeshRenderer>().material.color = themes[theme][0];
        GameController.instance.parca2.GetComponent<MeshRenderer>().material.color = themes[theme][1];
    }

    public void ChooseRandomLevelBG(int level)
    {
        int index = new System.Random(level).Next(backgrounds.Length);
        Debug.Log("background: " + index);
        background.material.color = backgrounds[index];
    }
}
