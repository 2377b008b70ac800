/*
 * Shows the player's hero on the overmap. Spawn instantiates the player prefab under
 * OvermapHandler.instance and calls Setup, which places it, labels its army and skins the body
 * with the player's sprite sheet from GameState.playerInfo. A button icon follows the current
 * input scheme through InputHandler.onChangeInput. MyUpdate shows that icon only while the player
 * is next to a node they can interact with.
 */
using System;
using UnityEngine;

public class OvermapHandler_Player : MonoBehaviour {
    public Overmap_Hero overmapHero;
    private TextMesh armySizeTextMesh;
    private SpriteRenderer buttonSpriteRenderer;
    private GameObject buttonSpriteRendererGO;

    public void Setup(Overmap_Hero overmapHero) {
        this.overmapHero = overmapHero;

        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;

        UnitSkeleton.Init_Static();
        UnitSkeleton unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = GameState.playerInfo.GetSkeletonSpriteSheetOvermap();
        unitSkeleton.Init(new Sprite_Tiles(), 1);

        // The renderer and its GameObject are cached so that OnChangeInput and MyUpdate avoid
        // searching the hierarchy.
        buttonSpriteRenderer = transform.Find("Button").GetComponent<SpriteRenderer>();
        buttonSpriteRendererGO = transform.Find("Button").gameObject;
    }

    private void Start() {
        // Start runs after Spawn has already called Setup, so buttonSpriteRenderer exists when the
        // first OnChangeInput sets the icon for the current input.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    private void OnDestroy() {
        // Unsubscribing from the static event stops it calling into a destroyed handler.
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void OnChangeInput() {
        buttonSpriteRenderer.sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    public void MyUpdate() {
        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;

        // The button is hidden or shown on each call, based on
        // OvermapHandler.IsPlayerNextToInteractableNode.
        buttonSpriteRendererGO.SetActive(OvermapHandler.IsPlayerNextToInteractableNode());
    }

    public Vector3 GetPosition() {
        return overmapHero.GetPosition();
    }

    public static OvermapHandler_Player Spawn(Overmap_Hero overmapHero) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Player")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Player ret = t.GetComponent<OvermapHandler_Player>();
        ret.Setup(overmapHero);

        return ret;
    }
}
