/*
 * Loads the theme and deck NGUI atlases from Resources in Awake, stores them in the public fields,
 * and logs each one.
 */
using UnityEngine;

public class LoadAtlas : MonoBehaviour {

    public UIAtlas themeReference;
    public UIAtlas deckReference;

    void Awake() {
        var refAtlas = Resources.Load<UIAtlas>("Atlases/Themes/Atlas");
        themeReference = refAtlas;
        Helper.Log("set theme atlas:" + refAtlas.spriteMaterial);

        var deckAtlas = Resources.Load<UIAtlas>("Atlases/Decks/Atlas");
        deckReference = deckAtlas;
        Helper.Log("set deck atlas:" + deckAtlas);
    }

}
