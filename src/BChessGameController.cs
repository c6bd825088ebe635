/*
 * Runs one level of a push puzzle in Unity. Start picks or reuses a board prefab, sizes the BBoard
 * model from its BLevelInfo, registers every scene block as a board item, and turns the scene's
 * target markers into cell coordinates in levelInfo.targetCellVects. Each frame, Update maps a
 * touch on the two-cell ring around the board to a push direction and lane; on release,
 * PushGrabBox animates a pusher whose width comes from grabBoxWidthSequence and applies the push
 * to the model. Block moves come back as notifications that tween the block objects, after which
 * CheckGameMatchEffec recolours targets and CheckGameMatch decides success or failure.
 * canPlaceBoard gates input while anything animates, currentGrabbingBoxIndex counts used pushers,
 * and a block's index in blocks is also its item ID in the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using System;


//message between controllers
public class BChessGameController : MonoBehaviour {
    /// <summary>
    /// Board component used for every cell-to-world and world-to-cell conversion; SetupLevel either
    /// reuses the one under chessBoardBaseParent or replaces it with a fresh instance.
    /// </summary>
    public BChessboardBase chessBoardBase;
    public Transform chessBoardBaseParent;
    public bool loadLevel;
    public BLevelInfo levelInfo;
    /// <summary>
    /// Widths of the successive pushers, copied from levelInfo.grabSequence in SetupLevel; its
    /// count is the number of pushes the player has, and currentGrabbingBoxIndex indexes it.
    /// </summary>
    public List<int> grabBoxWidthSequence;
    /// <summary>
    /// The pusher the player is aiming. PushGrabBox sets it to null while a push animates, so
    /// Update ignores touches until CreateNewPlacerBlock makes the next one.
    /// </summary>
    public Transform currentGrabbingBox;
    /// <summary>
    /// Number of pushes used so far. It grows only on a push with status 0, StepGoBack and
    /// StepGoToFirst lower it, and reaching grabBoxWidthSequence.Count means no pushers are left.
    /// </summary>
    public int currentGrabbingBoxIndex;
    /// <summary>
    /// Input gate: false while a push, a block move or the end of the game is running; Update,
    /// StepGoBack, StepGoToFirst and the raycast helper all check it.
    /// </summary>
    public bool canPlaceBoard;
    /// <summary>
    /// Preview strip of upcoming pushers; SelectToIndex follows currentGrabbingBoxIndex, and -1 is
    /// passed once every pusher is used.
    /// </summary>
    public PBStepPreview blockPreview;

    public Transform placerBlockPrefab;

    /// <summary>
    /// Latched to true by CheckGameMatch so that GameSuccess or GameFailed starts at most once per
    /// level.
    /// </summary>
    public bool currentGameFinished = false;
    //Logic
    public Camera gameCamera;
    public LayerMask touchLayerMask;
    public Transform blockTemplate;
    /// <summary>
    /// Block objects in registration order. CreateAndPlaceLinkBlock sets each model item's itemID
    /// to its index here, and ItemPositionMoveTo uses that ID to find the block to move.
    /// </summary>
    public List<BBlockObject> blocks;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static BChessGameController Instance;
    /// <summary>
    /// True while the camera is zoomed toward the current push side; only used when
    /// moveCamWhenTouching is set.
    /// </summary>
    public bool isCamFocusing;
    /// <summary>
    /// Side the camera last focused on; when the touch moves to another side, Update clears
    /// isCamFocusing so the next frame refocuses.
    /// </summary>
    public BBoard.BoardDirection lastFocusDir;
    public Transform matchingBlocksParent;
    public Transform matchingBlockPrefab;
    public Transform[] chessboardLevels;
    public Transform[] chessboardWidthTemplates;
    public bool moveCamWhenTouching;
    /// <summary>
    /// When true, touching switches to the top view (MoveCamToTopView) and releasing returns to the
    /// side view (MoveCamToSideView).
    /// </summary>
    public bool moveCamWhenTouching317 = true;
    BBoard board;
    /// <summary>
    /// 0 for the side view and 1 for the top view, set only when those camera coroutines finish;
    /// Update draws the pusher only in state 1 unless view switching is off.
    /// </summary>
    public int camState;
    /// <summary>
    /// True during a camera view change, so Update does not start a second top-view move.
    /// </summary>
    public bool isMovingCamera;
    public Transform hitBlinkPrefab;
    public Transform wallHitBlinkPrefab;
    public bool allowRelativePositionMatching = true;
    public bool isInTut;
    public int tutState;
    public BBlockTutorial tutLayer;
    public Transform groundTop;
    public Transform hintObjectTopDotPrefab;
    /// <summary>
    /// Top-dot sprites created for each target, in the same order as hintPosDotRelatedCells and
    /// hintObjects.
    /// </summary>
    public List<Transform> hintPosDots;
    public List<BBoardCell> hintPosDotRelatedCells;
    public Transform hintPositionObjectEffectPrefab;
    [NonSerialized]
    public bool debug_show_target_forever = false;
    public List<Renderer> outsidePlanes;
    /// <summary>
    /// Every target marker found by SetupMatchingBoard; FindHintObjectAtCellPos searches it by
    /// cell.
    /// </summary>
    public List<BHintPositionObject> hintObjects = new List<BHintPositionObject>();
    public Com.LuisPedroFonseca.ProCamera2D.ProCamera2D cam;
    public float test_fixedBottomHeight = 0.3f;
    public Animation rootAnimator;
    public Transform grabberRoot;
    public Transform blackboardRoot;
    public Transform nextButton;
    /// <summary>
    /// Height of each block's bottom part, used to size bottoms, seat tops and raise matched target
    /// effects; 1.5 unless UpdateBottomHeight replaces it.
    /// </summary>
    float bottomHeight = 1.5f;
    /// <summary>
    /// Indexed by board width minus 3, so element 0 serves a 3-wide board.
    /// </summary>
    public List<Transform> bottomBoardPrefabs;
    public Transform outsidePlane;


    public Texture2D starTexture;
    public Texture2D normalTexture;
    public List<Transform> poles;

    public Transform snowingParticle;

    public Bloom bloomEffect;
    public Transform startUpPole;
    /// <summary>
    /// Shape-to-prefab table used by SetupLevelX to choose a block prefab for each generated item.
    /// </summary>
    public List<BChessboardBlockAndCellsRelationship> blocksRelations = new List<BChessboardBlockAndCellsRelationship>();
    /// <summary>
    /// Runs before any Start, so other objects can use Instance from their own Start.
    /// </summary>
    void Awake() {
        Instance = this;
    }
    /// <summary>
    /// Style component of the instantiated preset; every use checks it first, since GetComponent
    /// leaves it null when the preset has none.
    /// </summary>
    public PBStyle2 style2;
    /// <summary>
    /// Indexed by the current style minus one, so style 1 uses element 0.
    /// </summary>
    public List<GameObject> stylePresets;
    public GameObject firstOcean;
    /// <summary>
    /// Setup order matters: SetupLevel sets the board size before GenBoard builds the grid,
    /// ReadBoardInfosFromScene writes into that grid, and the first pusher and the targets come
    /// after the level data exists.
    /// </summary>
    void Start() {
        // Pause and replay stay disabled during setup; nothing here turns them back on.
        BUIController.Instance.pauseButton.interactable = false;
        BUIController.Instance.replayButton.interactable = false;

        GameObject s = Instantiate(stylePresets[BLogicController.Instance.GetCurrentStyle()-1]);
        s.SetActive(true);
        style2 = s.GetComponent<PBStyle2>();
        // Any OceanWaver in the preset gets a freshly created ocean mesh.
        if(s.GetComponentInChildren<Kirnu.OceanWaver>() ){
            s.GetComponentInChildren<Kirnu.OceanWaver>(true).mesh = Kirnu.OceanCreator.createOcean();
        }
        // The scene's first ocean is shown only for style 1.
        if(BLogicController.Instance.GetCurrentStyle() > 1){
            firstOcean.gameObject.SetActive(false);
        }
        // Must run before ReadBoardInfosFromScene, because FixBlockColorAndPosition sizes block
        // bottoms from bottomHeight.
        UpdateBottomHeight();
        // The model is created before SetupLevel, which writes boardWidth and boardHeight into it.
        board = new BBoard();
        SetupLevel();
        board.GenBoard();
        // Needs GenBoard first, since CreateAndPlaceLinkBlock writes into board.board[x][y].
        ReadBoardInfosFromScene();
        //Init Event Listener
        NotificationCenter.DefaultCenter.AddObserver(this, "ItemPositionMoveTo");
        // Each registered name matches a handler method below, which reads its arguments from the
        // notification's Hashtable.
        NotificationCenter.DefaultCenter.AddObserver(this, "WillHitPosition");
        NotificationCenter.DefaultCenter.AddObserver(this, "CellWillChangePosition");


        // Uses grabBoxWidthSequence from SetupLevel and index 0 for the first pusher.
        CreateNewPlacerBlock();
        canPlaceBoard = true;

        BUIController.Instance.UpdateStepButtons();
        blockPreview.Setup();

        blockPreview.SelectToIndex(0);
        // Runs after SetupLevel because RefreshTargetEffect reads board.boardWidth, and it fills
        // levelInfo.targetCellVects that the match checks read.
        SetupMatchingBoard();
        // The tutorial is enabled only for the first level, and only when that level was loaded by
        // index.
        if (BLogicController.Instance.CurrentLevel() == 0 && BLogicController.Instance.loadLevelFromLevelIndex) {
            isInTut = true;
        }
        // The style preset is placed under the board parent with a fixed local offset and scale.
        s.transform.SetParent(chessBoardBaseParent.transform);
        s.transform.localPosition = new Vector3(0, -2.7f, 0);
        s.transform.localScale = new Vector3(2.41195f, 23.88639f, 2.41196f);
        if(style2){
            style2.SetupStyle();
        }
        // Colours targets that scene blocks already cover at the start.
        CheckGameMatchEffec();
        if(BUIController.Instance.showStartAnimation){
            // Restores normal speed, since IEGameFailed changes Time.timeScale.
            Time.timeScale = 1;
            if(!BLogicController.Instance.isReplaying){
                StartCoroutine(BUIController.Instance.IEStartAnimation());
            }else{
                StartCoroutine(BUIController.Instance.IERestartAnimation());
            }
        }
    }
    /// <summary>
    /// Levels above index 9 get a bottom height between 0.6 and 1, seeded by the level number, so a
    /// given level always gets the same height. The global seed is saved and restored so other
    /// random calls keep their own sequence. Levels 0 to 9 keep the current value.
    /// </summary>
    public void UpdateBottomHeight(){
        if(BLogicController.Instance.CurrentLevel() > 9){
            int level = BLogicController.Instance.CurrentLevel();
            int seed_o = UnityEngine.Random.seed;
            UnityEngine.Random.seed = level;
            bottomHeight = UnityEngine.Random.Range(0.6f,1f);
            UnityEngine.Random.seed = seed_o;
        }
    }
    public void RefreshGroundTopSize(){
    }
    /// <summary>
    /// Turns each BHintPositionObject under matchingBlocksParent into a target: snaps it to its
    /// cell centre, records the cell in a freshly created levelInfo.targetCellVects, grows it in,
    /// and gives it an effect and a top dot.
    /// </summary>
    void SetupMatchingBoard() {
        List<BHintPositionObject> tars = new List<BHintPositionObject>(matchingBlocksParent.GetComponentsInChildren<BHintPositionObject>());
        levelInfo.targetCellVects = new List<Vector3>();
        List<Transform> poleCandidates = new List<Transform>();
        hintPosDots = new List<Transform>();
        for (int i = 0; i < tars.Count; i++) {
            BHintPositionObject t = tars[i];
            // The cell under the marker's authored world position decides which cell it targets.
            BBoardCell tarCell = chessBoardBase.GetCellFor2DPosition(t.transform.position);
            hintObjects.Add(t);
            // Runs before t.Position is read below for the target list and the effect position.
            t.InitPos();
            
            
            // Only the cell's x and z are kept; height is then set in local space to 0.36.
            Vector3 targetvect = chessBoardBase.GetWorld2DPositionForCellPosition(tarCell.x, tarCell.y);
            targetvect.y = 0;
            t.transform.position = targetvect;
            t.transform.localPosition = new Vector3(t.transform.localPosition.x, 0.36f, t.transform.localPosition.z);
            // Targets are stored as (x, y, 0) cell coordinates; the match checks compare only x
            // and y against block cells.
            levelInfo.targetCellVects.Add(new Vector3(t.Position.x, t.Position.y, 0));


            Vector3 os = t.transform.localScale;
            // The y scale is collapsed to 0 and then tweened back over one second, so the marker
            // grows in; x and z keep their values.
            t.transform.localScale = new Vector3(os.x, 0 ,os.z);
            t.transform.DOScale(new Vector3(os.x, os.y, os.z), 1);

            // The effect's starting position is replaced by RefreshTargetEffect's local position
            // for board widths 3 to 7.
            Transform eff = Instantiate(hintPositionObjectEffectPrefab, t.Position, Quaternion.identity);
            eff.parent = t.transform;
            t.tarEffect = eff;
            RefreshTargetEffect(eff, false);
            // Boards wider than 4 override the effect height that RefreshTargetEffect just set.
            if(board.boardWidth > 4){
                eff.localPosition = new Vector3(0, 0.1f, 0);
            }
            // Unity's Destroy takes effect at the end of the frame, so childCount and child
            // indices stay stable while this loop removes children whose names contain "New".
            for (int j = 0; j < t.transform.childCount; j++) { 
                Transform child = t.transform.GetChild(j);
                if(child.name.Contains("New")){
                    GameObject.Destroy(child.gameObject);
                }
            }

            // The dot sits at local height 9.3, and its sprite is shared as the effect's
            // tarTopImage, so the effect and LightupHintDots drive the same sprite.
            Transform topDot = Instantiate(hintObjectTopDotPrefab);
            topDot.parent = t.transform;
            topDot.localPosition = new Vector3(0, 9.3f, 0);
            topDot.localScale = new Vector3(2, 2, 2);
            hintPosDots.Add(topDot);
            t.hintStar = topDot;
            eff.GetComponent<PBTargetEffect>().tarTopImage = topDot.GetComponent<SpriteRenderer>();
            // Stores a copy of the target cell, in the same order as hintPosDots.
            hintPosDotRelatedCells.Add(new BBoardCell(tarCell.x, tarCell.y));
        }
        // poleCandidates is never filled above, so this pairing pass and the Destroy loop after it
        // currently find nothing.
        List<Transform> newPoles = new List<Transform>();
        // Any two candidates closer than 0.4 units, neither already taken, are both added to
        // newPoles and then destroyed.
        for (int i = 0; i < poleCandidates.Count; i++) {
            Transform s = poleCandidates[i];
            if (!newPoles.Contains(s)) {
                for (int j = 0; j < poleCandidates.Count; j++) {
                    Transform s2 = poleCandidates[j];
                    if (s != s2 && Vector3.Distance(s.position, s2.position) < 0.4f && !newPoles.Contains(s2)) {
                        newPoles.Add(s);
                        newPoles.Add(s2);
                    }
                }
            }
        }

        foreach (Transform t in newPoles) {
            Destroy(t.gameObject);
        }
        // Dots fade to transparent over 0.5 s after a 3 s delay, so targets are shown briefly at
        // the start.
        if(!debug_show_target_forever){
            foreach(Transform t in hintPosDots){
                t.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).SetDelay(3);
            }
        }
    }
    /// <summary>
    /// For each target, a block top standing over it lifts the star above that top and gives it a
    /// fixed tint; otherwise the star returns to local height 10 in white. The alpha is kept so the
    /// fade below alone decides visibility. Example: a top whose bounds end at local y 12 puts the
    /// star at 12.5, and one ending at 8 leaves it at 10.
    /// </summary>
    public void LightupHintDots(bool lightup){
        if(debug_show_target_forever){
            return;
        }
        foreach(BHintPositionObject t in hintObjects){
            MeshRenderer m = FindTopMeshInPosition(t.transform.position);
            SpriteRenderer r = t.hintStar.GetComponent<SpriteRenderer>();
            if(m){
                Bounds localBounds0 = ROHelper.InverseTransformBounds(t.hintStar.parent, m.bounds);
                t.hintStar.DOLocalMove(new Vector3(0, Mathf.Max(localBounds0.max.y + 0.5f,10), 0), 0.1f);
                r.color = new Color(0.6156863f, 0.7568628f, 0.1333334f, r.color.a);
            }else{
                t.hintStar.DOLocalMove(new Vector3(0, 10, 0), 0.1f);
                r.color = new Color(1f, 1f, 1f, r.color.a);
            }
            if(lightup){
                t.hintStar.GetComponent<SpriteRenderer>().DOFade(0.6f, 0.5f);
            }else{
                t.hintStar.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
            }
        }
    }
    /// <summary>
    /// Each block-top mesh's bounds are stretched to 100 units tall around their centre, so only x
    /// and z decide whether pos lies in its column. Meshes count only if their material name
    /// contains "blocktop"; the first hit in blocks order is returned, and null if none.
    /// </summary>
    public MeshRenderer FindTopMeshInPosition(Vector3 pos){
        List<BBlockObject> s = new List<BBlockObject>(blocks);
        foreach(BBlockObject bb in s){
            MeshRenderer[] renderers = bb.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer m in renderers){
                Bounds column = new Bounds(m.bounds.center, new Vector3(m.bounds.size.x, 100, m.bounds.size.z));
                if(m.material.name.Contains("blocktop")&&column.Contains(pos)){
                    return m;
                }
            }
        }
        return null;
    }
    public BChessboardBase GetChessBoardBase() {
        return chessBoardBaseParent.GetComponentInChildren<BChessboardBase>();
    }
    /// <summary>
    /// Alternative setup from a generated BSimpleLevelInfo: a square board of chessboardWH cells.
    /// For each item, every relation with a matching shape places a block scaled by
    /// originalScaleMatchingWH / chessboardWH. Example: a prefab authored for width 6 on a 4-wide
    /// board is scaled by 1.5.
    /// </summary>
    void SetupLevelX() {
        BSimpleLevelInfo info = new BSimpleLevelInfo();
        info.GetOneLevel();
        // Board templates are indexed by width minus one.
        Transform chessboardTransform = Instantiate(chessboardWidthTemplates[info.chessboardWH - 1]);
        chessboardTransform.position = Vector3.zero;
        chessBoardBase = chessboardTransform.GetComponent<BChessboardBase>();
        chessBoardBase.transform.parent = chessBoardBaseParent;
        levelInfo = chessBoardBase.GetComponent<BLevelInfo>();
        // The level label shows the one-based level number.
        BUIController.Instance.levelText.text = "" + (BLogicController.Instance.CurrentLevel() + 1);
        board.boardWidth = info.chessboardWH;
        board.boardHeight = info.chessboardWH;
        chessBoardBase.InitBoardWithSize(info.chessboardWH);
        grabBoxWidthSequence = levelInfo.grabSequence;
        for (int i = 0; i < info.chessboardItems.Count; i++) {
            BBoardItem item = info.chessboardItems[i];
            for (int index = 0; index < blocksRelations.Count; index++) {
                BChessboardBlockAndCellsRelationship t = blocksRelations[index];
                if (BBoardItem.IsBBoardItemShapeTheSameWithRelativeShape(item, t)) {
                    Transform place = Instantiate(t.block);
                    place.parent = chessBoardBase.chessBoardBlocksParent;
                    float scaleFactor = (float)t.originalScaleMatchingWH / info.chessboardWH;
                    place.localScale = new Vector3(t.originalScale.x * scaleFactor, t.originalScale.y * scaleFactor, t.originalScale.z * scaleFactor);
                    BBlockObject blockObject = place.GetComponent<BBlockObject>();
                    // The block keeps its anchor cell, and its shape offsets are copied into
                    // blockCellShapes, which the match checks later add to that anchor.
                    blockObject.Position = new Vector3(item.location.x, item.location.y);
                    Vector3 worldPos = chessBoardBase.GetWorld2DPositionForCellPosition(item.location.x, item.location.y);
                    place.position = worldPos;
                    List<Vector2> extra = new List<Vector2>();
                    for (int j = 0; j < item.shape.Count; j++) {
                        BBoardCell one = item.shape[j];
                        extra.Add(new Vector2(one.x, one.y));
                    }
                    blockObject.blockCellShapes = extra;
                }
            }
        }
        matchingBlocksParent = (chessBoardBase.chessBoardBlocksParent.Find ("targetPlane") );
    }
    /// <summary>
    /// Reuses the board already in the scene unless none exists or the level was loaded by index;
    /// then any existing board is destroyed and chessboardLevels supplies a new one.
    /// </summary>
    void SetupLevel() {
		if (GetChessBoardBase() == null || BLogicController.Instance.loadLevelFromLevelIndex == true ) {
			if (GetChessBoardBase () != null) {
				Destroy (GetChessBoardBase ().gameObject);
			}
			PBCameraEffectController.Instance.TryStyleForLevel (BLogicController.Instance.CurrentLevel ());
			// Levels beyond chessboardLevels.Length - 1 all get the last board.
			int getIndex = Mathf.Min (BLogicController.Instance.CurrentLevel (), chessboardLevels.Length - 1);
			Transform chessboardTransform = Instantiate (chessboardLevels [getIndex]);
			// The new board is first zeroed under groundTop, then moved under
			// chessBoardBaseParent; setting Transform.parent keeps the world pose, so it ends up
			// where groundTop put it.
			chessboardTransform.parent = groundTop;
			chessboardTransform.localPosition = new Vector3 (0, 0, 0);
            chessboardTransform.localScale = new Vector3(1,1,1);
			chessBoardBase = chessboardTransform.GetComponent<BChessboardBase> ();
			chessBoardBase.transform.parent = chessBoardBaseParent;
		} else {
			chessBoardBase = GetChessBoardBase ();
		}
        // The board prefab's BLevelInfo supplies the size used by the model, by touch bounds and
        // by the pusher sequence.
        levelInfo = chessBoardBase.GetComponent<BLevelInfo>();
        BUIController.Instance.levelText.text = "PROLOGUE " + (BLogicController.Instance.CurrentLevel() + 1);
        board.boardWidth = levelInfo.boardSizeX;
        board.boardHeight = levelInfo.boardSizeY;
        chessBoardBase.InitBoardWithSize(levelInfo.boardSizeX);

        grabBoxWidthSequence = levelInfo.grabSequence;
        matchingBlocksParent = (chessBoardBase.chessBoardBlocksParent.Find ("targetPlane") );
        if(BLogicController.Instance.GetCurrentStyle() == 5){
            PBCameraEffectController.Instance.setStyle5();
        }
        
        // A bottom board matching the width goes under outsidePlane; width 3 uses element 0 and
        // width 6 element 3.
        Transform s = Instantiate(bottomBoardPrefabs[board.boardWidth - 3]);
        s.parent = outsidePlane;

        s.localPosition = Vector3.zero;
        s.localScale = Vector3.one;
	}
    /// <summary>
    /// Creates the next pusher and parks it at (100, 100, 100) with meshes and arrows hidden until
    /// Update places it on the board edge. Its width is
    /// grabBoxWidthSequence[currentGrabbingBoxIndex], so the index must still be below the sequence
    /// count.
    /// </summary>
    public void CreateNewPlacerBlock() {
        currentGrabbingBox = Instantiate(placerBlockPrefab, Vector3.zero, Quaternion.identity);
        currentGrabbingBox.parent = transform;
        currentGrabbingBox.position = new Vector3(100, 100, 100);
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = false;
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().width = grabBoxWidthSequence[currentGrabbingBoxIndex];
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetupArrowShooters();
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetupGrabBoxes();
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersActive(false);

    }
    /// <summary>
    /// Registers every block under the board's block parent with the model, in
    /// GetComponentsInChildren order, which also fixes their item IDs, then resizes and recolours
    /// each block.
    /// </summary>
    public void ReadBoardInfosFromScene() {
        //read all blocks in board from the scene
        foreach (BBlockObject block in chessBoardBase.chessBoardBlocksParent.GetComponentsInChildren<BBlockObject>()) {
            block.InitPos();
            // Positions are rounded to the nearest cell, so a float such as 2.9999 still lands on
            // cell 3.
            CreateAndPlaceLinkBlock((int)Mathf.Round(block.Position.x), (int)Mathf.Round(block.Position.y), block);
            FixBlockColorAndPosition(block);
        }
        board.PrintBoard();
    }
    /// <summary>
    /// Gives a block random greys and fits its two parts to the board. Bottom meshes take grey 51
    /// to 110 out of 255 and are scaled to bottomHeight, then lifted so their base meets the
    /// board's top surface. Top meshes take grey 226 to 255, are clamped between two heights and
    /// are seated at board height plus bottomHeight. Materials whose names contain "Bottom" are
    /// checked first.
    /// </summary>
    public void FixBlockColorAndPosition(BBlockObject obj) {
        obj.updateIsoProjection();
        Bounds worldChessboardGround = chessBoardBase.chessboardTrasform.GetComponent<MeshRenderer>().bounds;
       Vector2 cellsize = chessBoardBase.boardCellSize;
        
        float r = 81;
        // Unity's integer Random.Range excludes its maximum, so this adds -30 to 29.
        r += UnityEngine.Random.Range(-30,30);

        Color bbr = UnityEngine.Random.ColorHSV();
        float rc = 255;
        rc -= UnityEngine.Random.Range(0,30);
        foreach (MeshRenderer mesh in obj.GetComponentsInChildren<MeshRenderer>()) {
            if (mesh.material.name.Contains("Bottom") ) {
                mesh.material.color = new Color(r / 255, r / 255, r / 255, 1);
                
                // Scale factor that brings the bottom to bottomHeight. Example: a 3-unit bottom
                // with bottomHeight 1.5 gives 2, so its y scale is halved.
                float curH = mesh.bounds.extents.y * 2/ bottomHeight;
                Vector3 s = mesh.transform.localScale;
                s.y = s.y / curH;
                mesh.transform.localScale = s;

                Bounds loGround = ROHelper.InverseTransformBounds(mesh.transform.parent, worldChessboardGround);
                Bounds loMe = ROHelper.InverseTransformBounds(mesh.transform.parent, mesh.bounds);
                // Distance, in the bottom's parent space, from the bottom's lowest point up to the
                // board's top surface; adding it seats the bottom on the board.
                float loDis = loGround.max.y - loMe.min.y;
                print("lo and loMe dis is "+ loDis);
                Vector3 oldPos = mesh.transform.localPosition;
                oldPos.y = oldPos.y + loDis;
                mesh.transform.localPosition = oldPos;
                print("bottomHeight is "+bottomHeight);
                if(style2){
                    style2.ModifyBottomMaterial(mesh.material);
                }
            }
            else if (mesh.material.name.Contains("top") ) {
                mesh.material.color = new Color(rc / 255, rc / 255, rc / 255);
                if(style2){
                    style2.ModifyTopMaterial(mesh.material);
                }
                // A top is kept between dis2 and dis units tall: 2 to 3 below level index 10,
                // otherwise bottomHeight + 2 to 5.
                float dis = 5f;
                float dis2 = bottomHeight + 2;
                if(BLogicController.Instance.CurrentLevel() < 10){
                    dis = 3f;
                    dis2 = 2f;
                }
                // Example at level 3: a 6-unit top gives curH 2 and shrinks to 3; a 1-unit top
                // falls to the branch below, gives 0.5 and grows to 2.
                if (mesh.bounds.extents.y * 2 > dis) {
                    float curH = mesh.bounds.extents.y * 2 / dis;
                    Vector3 s = mesh.transform.localScale;
                    s.y = s.y / curH;
                    mesh.transform.localScale = s;
                } else if (mesh.bounds.extents.y * 2 < dis2) {
                    //add scale to it:
                    float curH = mesh.bounds.extents.y * 2/ dis2;
                    Vector3 s = mesh.transform.localScale;
                    s.y = s.y / curH;
                    mesh.transform.localScale = s;
                }
                // The top is moved vertically so that its lowest point sits at board height plus
                // bottomHeight, on top of the bottom part.
                float height = chessBoardBase.transform.position.y + bottomHeight;
                mesh.transform.position = new Vector3(mesh.transform.position.x, mesh.transform.position.y - (mesh.bounds.min.y - height), mesh.transform.position.z);
            }
        }
    }
    /// <summary>
    /// Registers a block as one model item anchored at (x, y). Its cells are the offsets in
    /// blockCellShapes, or, when that list is empty, a full size.x by size.y rectangle from (0, 0).
    /// Example: size (2, 1) gives offsets (0, 0) and (1, 0). The item's ID is the block's new index
    /// in blocks.
    /// </summary>
    public void CreateAndPlaceLinkBlock(int x, int y, BBlockObject block) {
        List<BBoardCell> cells = new List<BBoardCell>();
        if(block.blockCellShapes.Count > 0){
            for (int i = 0; i < block.blockCellShapes.Count; i++) {
                Vector2 s = block.blockCellShapes[i];
                cells.Add(new BBoardCell((int)s.x, (int)s.y));
            }
        }else{
            for(int i=0;i<block.size.x;i++){
                for(int j=0;j<block.size.y;j++){
                    cells.Add(new BBoardCell(i, j));
                }
            }
        }
        BBoardItem item = new BBoardItem(cells.ToArray());
        board.board[x][y].item = item;
        item.location = new BBoardCell(x, y);
        board.items.Add(item);
        // The model's cell data is refreshed after the item is stored in its anchor cell and added
        // to items.
        board.UpdateBoardCells();
        blocks.Add(block);
        item.itemID = blocks.Count - 1;
    }
    /// <summary>
    /// Runs one push. The model first gives the travel distance for the current board, the pusher
    /// tweens that far in 0.3 s, and only then is the push applied to the model. A status of 0 uses
    /// up a pusher; any other status flashes red and leaves the index alone, so the same width is
    /// offered again. A new pusher follows unless the sequence is used up.
    /// </summary>
    public IEnumerator PushGrabBox(BBoard.BoardDirection dir, int index) {
        canPlaceBoard = false;
        int width = grabBoxWidthSequence[currentGrabbingBoxIndex];
        int step = board.GetMoveStepWhenPushItemLengthFromOutside(width, dir, index);
        Debug.Log("step is " + step);
        // The pusher was last placed on the edge cell the player chose, so its cell is the
        // starting point.
        BBoardCell cellPoint = chessBoardBase.GetCellFor2DPosition(currentGrabbingBox.position);
        Vector3 isoPos = new Vector3(cellPoint.x, cellPoint.y);
        // Example: a ToRight push from edge cell (-1, 2) with step 3 ends at cell (2, 2).
        if (dir == BBoard.BoardDirection.ToRight)
            isoPos = new Vector3(isoPos.x + step, isoPos.y);
        else if (dir == BBoard.BoardDirection.ToLeft)
            isoPos = new Vector3(isoPos.x - step, isoPos.y);
        else if (dir == BBoard.BoardDirection.ToTop)
            isoPos = new Vector3(isoPos.x, isoPos.y + step);
        else if (dir == BBoard.BoardDirection.ToBottom)
            isoPos = new Vector3(isoPos.x, isoPos.y - step);
        Vector3 newpos = chessBoardBase.GetWorld2DPositionForCellPosition((int)isoPos.x, (int)isoPos.y);

        // Converted into the pusher parent's space because the tween below moves it in local
        // coordinates.
        newpos = currentGrabbingBox.transform.parent.InverseTransformPoint(newpos);
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetToPushing();
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = true;
        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersActive(false);
        // From here until the next pusher exists, Update has no pusher to act on.
        Transform pusher = currentGrabbingBox;
        currentGrabbingBox = null;
        HitBlinkAtWorldPos(new Vector3(3.94f, 0, -1.98f), 0.2f, true);
        yield return pusher.DOLocalMove(newpos, 0.3f).WaitForCompletion();
        cam.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().ShakeUsingPreset("Light");
        // At tutorial state 7 the expected move is ToLeft, or ToTop after a wrong step. Any other
        // direction discards the pusher without touching the model or the index, moves the
        // tutorial to state 130 and hands control back.
        if (isInTut && tutLayer.tutState == 7) {
            bool isRight = false;
            if (tutLayer.isInWrongStep == false && dir == BBoard.BoardDirection.ToLeft) {
                isRight = true;
            } else if(tutLayer.isInWrongStep == true && dir == BBoard.BoardDirection.ToTop){
                isRight = true;
            }
            if (!isRight) {
                DOTween.To(() => { return pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor; }, x => pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor = x, new Color(1, 0.4f, 0.4f, 1), 0.1f).OnComplete(() => {
                    DOTween.To(() => { return pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor; }, x => pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor = x, new Color(1, 0.4f, 0.4f, 0), 0.2f);
                });
                Destroy(pusher.gameObject, 0.2f);
                CreateNewPlacerBlock();
                canPlaceBoard = true;

                tutLayer.tutState = 130;
                tutLayer.StepDone();
                yield break;
            }
        }
        int status = board.PushItemLengthFromOutside(width, dir, index);
        bool gameFailed = false;
        ROAudioData.Instance.PlaySound(ROAudioData.Instance.pushoutSound);
        if (status == 0) {
            // normal pushed
            pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = true;
            // Counts the pusher as used before the sequence-end check below.
            currentGrabbingBoxIndex++;

            Color ori = pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor;
            ori.a = 0;
            DOTween.To(() => { return pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor; }, x => pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor = x, ori, 0.1f).OnComplete(() => {
                ROAudioData.Instance.PlaySound(ROAudioData.Instance.pushhitSound);
            });
            // Running out only stops new pushers; the failed screen comes from CheckGameMatch,
            // which checks for success first, so a last push that covers every target still wins.
            if (currentGrabbingBoxIndex >= grabBoxWidthSequence.Count) {
                //every grab box has been placed,failed
                gameFailed = true;
            }
        } else {
            PBCameraEffectController.Instance.ChromaticEffectForDuration(0.3f);
            DOTween.To(() => { return pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor; }, x => pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor = x, new Color(1, 0.4f, 0.4f, 1), 0.1f).OnComplete(() => {
                ROAudioData.Instance.PlaySound(ROAudioData.Instance.pushWrongSound);
                DOTween.To(() => { return pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor; }, x => pusher.GetComponent<BChessboardGrabPlacer>().grabBoxesColor = x, new Color(1, 0.4f, 0.4f, 0), 0.2f);

            });
        }
        // The pusher is removed 0.2 s from now, after its fade tweens.
        Destroy(pusher.gameObject, 0.2f);

        // The wait outlasts that 0.2 s, so the old pusher is gone before a new one appears.
        yield return new WaitForSeconds(0.3f);
        if (!gameFailed) {
            CreateNewPlacerBlock();
            board.PrintBoard();
            canPlaceBoard = true;
            BUIController.Instance.UpdateStepButtons();
            blockPreview.SelectToIndex(currentGrabbingBoxIndex);
        } else {
            // -1 tells the preview that no pushers remain.
            blockPreview.SelectToIndex(-1);
        }
    }
    public void GameFailed() {
        // Input is closed at once, before the failure coroutine starts.
        canPlaceBoard = false;
        
        StartCoroutine(IEGameFailed());
    }
    /// <summary>
    /// WaitForSeconds counts scaled time, so the 0.3 s at time scale 0.3 takes about one real
    /// second, a short slow-motion beat before time returns to normal and the failed UI shows a
    /// second later.
    /// </summary>
    public IEnumerator IEGameFailed(){
        BUIController.Instance.pauseButton.interactable = false;
        BUIController.Instance.replayButton.interactable = false;
        ROAudioData.Instance.PlaySound(ROAudioData.Instance.outofmovesSound);
        PBCameraEffectController.Instance.ChromaticEffectForDuration(0.6f);
        yield return new WaitForSeconds(0.3f);
        Time.timeScale = 0.3f;
        yield return new WaitForSeconds(0.3f);
        Time.timeScale = 1;
        yield return new WaitForSeconds(1f);
        BUIController.Instance.ShowFailedUI();
    }
    /// <summary>
    /// Plays the win sequence: UI fade, a screenshot, saving progress, per-style block effects, a
    /// bloom tween, and then IEGameComplete together with the success UI.
    /// </summary>
    public IEnumerator GameSuccess() {
        BUIController.Instance.pauseButton.interactable = false;
        BUIController.Instance.replayButton.interactable = false;
        if (style2) {
            style2.OnGameSuccess();
        }
        if (blockPreview.tutGroup.gameObject.activeSelf) {
            blockPreview.tutGroup.DOFade(0, 0.3f);
            yield return new WaitForSeconds(0.3f);
        }
        // Waiting for the end of the frame lets CaptureScreenshot read a fully rendered frame.
        yield return new WaitForEndOfFrame();
        BLogicController.Instance.screenShotPath = CaptureScreenshot();
        blockPreview.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
        ROAudioData.Instance.PlaySound(ROAudioData.Instance.winSound);
        int lIndex = BLogicController.Instance.CurrentLevel();
        lIndex++;
        // lastLevel holds the highest next-level index reached and is only ever raised. Example:
        // finishing level index 4 stores 5 unless it already holds 5 or more.
        int lastIndex = PlayerPrefs.GetInt("lastLevel", 0);
        if (lIndex > lastIndex) {
            PlayerPrefs.SetInt("lastLevel", lIndex);
        }

        // Style 3 blasts and hides blocks one at a time, 0.1 s apart; styles 2 and 4 leave them in
        // place; any other style lifts each block 3.612 units over 3 s, each starting 0.1 s after
        // the one before. delay adds 0.1 per block, so four blocks give 0.9 s before the bloom
        // tween.
        float delay = 0.5f;
        for(int i=0;i<blocks.Count;i++){
            BBlockObject blo = blocks[i];
            Transform go = blo.transform;
            blo.enabled = false;
            if(BLogicController.Instance.GetCurrentStyle() == 3){
                if(style2&&style2.style2BlastEffectPrefab){
                    Instantiate(style2.style2BlastEffectPrefab, go.position, Quaternion.identity);
                }
                yield return new WaitForSeconds(0.1f);
                go.gameObject.SetActive(false);
                delay += 0.1f;
            }else if(BLogicController.Instance.GetCurrentStyle() == 4 ||BLogicController.Instance.GetCurrentStyle() == 2){
                
            }else{
                go.DOLocalMoveY (3.612f, 3).SetRelative ().SetDelay(delay);
                delay += 0.1f;
            }
        }

        // In style 3 every target image fades to a transparent colour over 0.2 s, then the top
        // dots are switched off.
        if(BLogicController.Instance.GetCurrentStyle() == 3){
            Color c = new Color32(222, 204, 0, 0);
            PBTargetEffect[] tes = matchingBlocksParent.GetComponentsInChildren<PBTargetEffect>();
            foreach(PBTargetEffect te in tes){
                te.bottomImage.DOColor(c, 0.2f);
                te.bottomIconImage.DOColor(c, 0.2f);
                te.blackOverlay.DOColor(c, 0.2f);
                te.tarTopImage.DOColor(c, 0.2f);
            }
            yield return new WaitForSeconds(0.2f);
            foreach(PBTargetEffect te in tes){
                te.tarTopImage.gameObject.SetActive(false);
            }
        }
        // Bloom intensity drops to 0.1 once the block animations have had their delay.
        BloomOptimized opt = gameCamera.GetComponent<BloomOptimized>();
        yield return new WaitForSeconds(delay);
        DOTween.To(() => { return opt.intensity; }, x => opt.intensity = x, 0.1f, 0.3f);
        yield return new WaitForSeconds(1.4f);
        StartCoroutine(IEGameComplete());
        BUIController.Instance.ShowSuccessUI();
    }
    /// <summary>
    /// Moves a block after the model reports an item move. The data holds itemID, x, y and info.
    /// Input stays closed until the tween ends. "instant" moves in 0.01 s and checks the result
    /// right away; "moveNormal" moves in 0.5 s, lets the tutorial judge the step, and checks the
    /// result 0.6 s later, after the move has finished.
    /// </summary>
    public void ItemPositionMoveTo(NotificationCenter.Notification noti) {
        Hashtable h = noti.data;
		int itemID = (int)h ["itemID"];
		int xp = (int)h ["x"];
		int yp = (int)h ["y"];
        string info = (string)h["info"];
        Vector3 targetPosition = chessBoardBase.GetWorld2DPositionForCellPosition(xp, yp);
        targetPosition = chessBoardBase.chessBoardBlocksParent.InverseTransformPoint(targetPosition);
		canPlaceBoard = false;

        //add a check point
        if(blocks.Count > itemID){
            // itemID is an index into blocks, matching the ID given in CreateAndPlaceLinkBlock.
            Transform block = blocks[itemID].transform;
            if(info == "instant"){
                DOTween.To(() => { return block.GetComponent<BBlockObject>().Position; }, x => block.GetComponent<BBlockObject>().Position = x, new Vector3(xp, yp, 0), 0.01f).OnComplete(() => {
                    canPlaceBoard = true;
                    CheckGameMatch();
                });
            }else if(info == "moveNormal"){
                DOTween.To(() => { return block.GetComponent<BBlockObject>().Position; }, x => block.GetComponent<BBlockObject>().Position = x, new Vector3(xp, yp, 0), 0.5f).OnComplete(() => {
                    canPlaceBoard = true;
                    if (isInTut) {
                        // In the tutorial, a block landing on cell (1, 0) counts as the wrong
                        // step; any other cell counts as done.
                        if (xp == 1 && yp == 0) {
                            tutLayer.WrongStep();
                        } else {
                            tutLayer.StepDone();
                        }
                    } 
                });
                StopCoroutine(IECheckGameMatch());
                StartCoroutine(IECheckGameMatch());
            }
        }
        
    }
    /// <summary>
    /// The model announces a cell change with a Vector3 targetPos; its x and y are truncated to a
    /// cell, and if a target sits there it blinks after 0.3 s.
    /// </summary>
    public void CellWillChangePosition(NotificationCenter.Notification noti) {
        Hashtable h = noti.data;
        Vector3 s = (Vector3)h["targetPos"];
        BlinkHintObjectAtPos((int)s.x, (int)s.y, 0.3f);

    }
    /// <summary>
    /// The model announces a hit with pos and dir; a wall blink shows at once on the side of that
    /// cell the push came from.
    /// </summary>
    public void WillHitPosition(NotificationCenter.Notification noti) {
        Hashtable h = noti.data;
        Vector3 s = (Vector3)h["pos"];
        BBoard.BoardDirection dir = (BBoard.BoardDirection)h["dir"];
        HitBlinkAtCell((int)s.x, (int)s.y, dir, 0);

    }
    /// <summary>
    /// Linear search comparing each target's Position to the cell exactly; returns null when no
    /// target is on that cell.
    /// </summary>
    public BHintPositionObject FindHintObjectAtCellPos(int x, int y){
        for(int i=0;i<hintObjects.Count;i++){
            BHintPositionObject t = hintObjects[i];
            if(t.Position.x == x&&t.Position.y == y){
                return t;
            }
        }
        return null;
    }
    public void BlinkHintObjectAtPos(int x, int y, float delay){
        BHintPositionObject hintObj = FindHintObjectAtCellPos(x,y) ;
        if(hintObj != null){
            StartCoroutine(BlinkTileObjectAtPos(x, y, delay));
        }
    }
    /// <summary>
    /// After delay, shows a flash 0.5 units up at the cell centre, scaled to 1.3 cells: the x scale
    /// follows the rendered x size, and the y scale follows the rendered z size. Example: a 2-unit
    /// cell and a 1-unit sprite give an x scale of 2.6 times the original. After 0.1 s, and a
    /// further delay, it fades over 0.2 s and is destroyed.
    /// </summary>
    public IEnumerator BlinkTileObjectAtPos(int x, int y, float delay){
        yield return new WaitForSeconds(delay);
        Vector3 pos = chessBoardBase.GetWorld2DPositionForCellPosition(x, y);
        pos.y = 0.5f;
        Transform blinkWhite = Instantiate(hitBlinkPrefab);
        blinkWhite.parent = chessBoardBase.transform;

        blinkWhite.position = pos;
        Renderer ren = blinkWhite.GetComponent<Renderer>();
        Vector2 targetSize = new Vector2(this.chessBoardBase.boardCellSize.x*1.3f, this.chessBoardBase.boardCellSize.y*1.3f);
        Vector3 originalScale = blinkWhite.transform.localScale;
        blinkWhite.transform.localScale = new Vector3(originalScale.x * targetSize.x / (ren.bounds.extents.x * 2), (originalScale.y) * targetSize.y / (ren.bounds.extents.z * 2), 1);
        yield return new WaitForSeconds(0.1f);
        blinkWhite.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(delay).OnComplete(()=> {
            GameObject.Destroy(blinkWhite.gameObject);
        });
    }
    /// <summary>
    /// Same pattern as the tile flash, but one cell in size, with the y scale taken from the
    /// rendered y size. A horizontal flash is turned 90 degrees about y, and the fade lasts 0.3 s.
    /// </summary>
    public IEnumerator HitBlinkAtWorldPos(Vector3 pos, float delay, bool isHorizontal) {
        yield return new WaitForSeconds(delay);
        pos.y = 0.5f;
        Transform blinkWhite = Instantiate(wallHitBlinkPrefab);
        blinkWhite.parent = chessBoardBase.transform;
        blinkWhite.position = pos;
        Renderer ren = blinkWhite.GetComponent<Renderer>();
        Vector2 targetSize = new Vector2(this.chessBoardBase.boardCellSize.x, this.chessBoardBase.boardCellSize.y);
        Vector3 originalScale = blinkWhite.transform.localScale;
        blinkWhite.transform.localScale = new Vector3(originalScale.x * targetSize.x / (ren.bounds.extents.x * 2), (originalScale.y) * targetSize.y / (ren.bounds.extents.y * 2), 1);
        if (isHorizontal) {
            blinkWhite.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
        yield return new WaitForSeconds(0.1f);
        blinkWhite.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).SetDelay(delay).OnComplete(() => {
            GameObject.Destroy(blinkWhite.gameObject);
        });
    }
    /// <summary>
    /// Moves the flash half a cell from the centre toward the side the push came from: ToBottom is
    /// +z, ToTop is -z, ToRight is -x and ToLeft is +x. Only the left and right directions keep the
    /// horizontal turn.
    /// </summary>
    public void HitBlinkAtCell(int x, int y, BBoard.BoardDirection fromDir, float delay) {
        Vector3 pos = chessBoardBase.GetWorld2DPositionForCellPosition(x, y);
        bool isHorizontal = true;
        if (fromDir == BBoard.BoardDirection.ToBottom) {
            pos.z += chessBoardBase.boardCellSize.y / 2;
            isHorizontal = false;
        } else if (fromDir == BBoard.BoardDirection.ToTop) {
            isHorizontal = false;
            pos.z -= chessBoardBase.boardCellSize.y / 2;
        } else if (fromDir == BBoard.BoardDirection.ToRight) {
            pos.x -= chessBoardBase.boardCellSize.x / 2;
        } else if (fromDir == BBoard.BoardDirection.ToLeft) {
            pos.x += chessBoardBase.boardCellSize.x / 2;
        }
        StartCoroutine(HitBlinkAtWorldPos(pos, delay, isHorizontal));
    }
    /// <summary>
    /// The 0.6 s wait outlasts the 0.5 s block move started next to it in ItemPositionMoveTo.
    /// </summary>
    public IEnumerator IECheckGameMatch() {
        yield return new WaitForSeconds(0.6f);
		CheckGameMatchEffec ();
        CheckGameMatch();
    }
    public void StepGoBack() {
        // Undo is allowed only when no push or move is running and at least one pusher has been
        // used; the model steps back and the index and preview follow.
        if (canPlaceBoard && currentGrabbingBoxIndex > 0) {
            board.MoveBackOneStep();
            currentGrabbingBoxIndex--;
            blockPreview.SelectToIndex(currentGrabbingBoxIndex);
        }
    }
    public void StepGoToFirst() {
        // Returns the model to its first step and resets the pusher index to 0.
        if (canPlaceBoard && currentGrabbingBoxIndex > 0) {
            board.MoveBackToStepFirst();
            currentGrabbingBoxIndex = 0;
            blockPreview.SelectToIndex(currentGrabbingBoxIndex);
        }
    }
	/// <summary>
	/// Finds covered targets: a block covers a target when some shape offset plus the block's
	/// Position equals the target cell. Example: a block at (2, 1) with offsets (0, 0) and (1, 0)
	/// covers (3, 1). Uncovered targets in state -1 or 1 switch to the unmatched look and state 0;
	/// covered ones in state -1 or 0 switch to the matched look and state 1, so unchanged targets
	/// are not restyled.
	/// </summary>
	public void CheckGameMatchEffec(){
		List<BBlockObject> bs = new List<BBlockObject> (blocks);
		List<Vector3> tars = new List<Vector3> (levelInfo.targetCellVects);
		List<Vector3> tarsx = new List<Vector3> (levelInfo.targetCellVects);
		List<Vector3> matched = new List<Vector3> ();
		for (int i = 0; i < bs.Count; i++) {
			BBlockObject b = bs [i];
			for (int j = 0; j < tars.Count; j++) {
				Vector3 t = tars [j];
				for (int k = 0; k < b.blockCellShapes.Count; k++) {
					Vector2 shape = b.blockCellShapes [k];
					shape.x = shape.x + b.Position.x;
					shape.y = shape.y + b.Position.y;
					// break stops checking this block's other cells once it covers this target.
					if (shape.x == t.x && shape.y == t.y) {
						//remove 1 target
						matched.Add (t);
						tarsx.Remove (t);
						break;
					}
				}
			}
		}
        foreach (Vector3 t in tarsx) {
            BHintPositionObject obj = FindHintObjectAtCellPos ((int)t.x, (int)t.y);
            PBTargetEffect target = obj.GetComponentInChildren<PBTargetEffect>();
            // Restarts the target's particles at their normal rate and puts the effect back at its
            // resting height.
            if (target.matchState == -1 || target.matchState == 1) {
                if(style2){
                    target.bottomImage.DOColor(style2.bottomImageNotMatchedColor,0.3f);
                    target.bottomIconImage.DOColor(style2.bottomImageNotMatchedColor,0.3f);
                    target.blackOverlay.DOColor(style2.bottomImageNotMatchedColor,0.3f);
                }else{
                    target.bottomImage.DOColor(target.notMatchedColor,0.3f);
                    target.bottomIconImage.DOColor(target.notMatchedColor,0.3f);
                    target.blackOverlay.DOColor(target.notMatchedColor,0.3f);
                }
                target.par.emissionRate = target.targetEmitRate;
                target.stopped = false;
                target.matchState = 0;
                RefreshTargetEffect (target.transform, false);
            }


        }
        foreach (Vector3 t in matched) {
            BHintPositionObject obj = FindHintObjectAtCellPos ((int)t.x, (int)t.y);


           
            PBTargetEffect target = obj.GetComponentInChildren<PBTargetEffect>();
            // Stops the target's particles and raises the effect through RefreshTargetEffect with
            // lt true.
            if (target.matchState == -1 || target.matchState == 0) {
                target.matchState = 1;
                target.stopped = true;
                target.par.emissionRate = 0;
                if(style2){
                    target.bottomImage.DOColor(style2.bottomImageMatchedColor,0.3f);
                    target.bottomIconImage.DOColor(style2.bottomImageMatchedColor,0.3f);
                    target.blackOverlay.DOColor(style2.bottomImageMatchedColor,0.3f);
                }else{
                    target.bottomImage.DOColor(target.matchedColor,0.3f);
                    target.bottomIconImage.DOColor(target.matchedColor,0.3f);
                    target.blackOverlay.DOColor(target.matchedColor,0.3f);
                }
                RefreshTargetEffect (target.transform, true);
            }

        }
	}
    /// <summary>
    /// Uses the same coverage test as CheckGameMatchEffec. No uncovered targets means success;
    /// otherwise all pushers used means failure. currentGameFinished makes whichever comes first
    /// the only outcome.
    /// </summary>
    public void CheckGameMatch() {
        List<BBlockObject> bs = new List<BBlockObject>(blocks);
        List<Vector3> tars = new List<Vector3> (levelInfo.targetCellVects);
        List<Vector3> tarsx = new List<Vector3> (levelInfo.targetCellVects);
        for (int i = 0; i < bs.Count; i++) {
            BBlockObject b = bs[i];
            for(int j=0;j<tars.Count;j++){
                Vector3 t = tars[j];
                for (int k = 0; k < b.blockCellShapes.Count; k++) {
                    Vector2 shape = b.blockCellShapes[k];
                    shape.x = shape.x + b.Position.x;
                    shape.y = shape.y + b.Position.y;
                    if (shape.x == t.x && shape.y == t.y) {
                        //remove 1 target
                        tarsx.Remove(t);
                        break;
                    }
                }
            }
        }
        print("tar count is "+ tarsx.Count);
        // Success is tested before the failure branch, so covering the last target with the last
        // pusher still wins.
        if (tarsx.Count == 0) {
            if (!currentGameFinished) {
                currentGameFinished = true;
                StartCoroutine(GameSuccess());
                canPlaceBoard = false;
            }
        } else if (currentGrabbingBoxIndex >= grabBoxWidthSequence.Count && currentGameFinished == false) {
            //every grab box has been placed,failed
            currentGameFinished = true;
            GameFailed();
        }
    }
    public void DEBUG_QUICK_PASS_LEVEL() {
        StartCoroutine(GameSuccess());
    }
    /// <summary>
    /// Casts up to 100 units from the touch point against touchLayerMask; returns Vector3.zero when
    /// input is closed or nothing is hit, and that point is then turned into a cell like any other.
    /// </summary>
    Vector3 GetCurrentMousePositionInWorldChessTouchPlane() {
        if (canPlaceBoard) {
            Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            Physics.Raycast(ray, out hit, 100f, touchLayerMask);
            if (hit.collider) {
                return hit.point;
            }
        }
        return Vector3.zero;

    }
    /// <summary>
    /// Handles aiming and pushing. A touch on the two cells just outside a side, within that side's
    /// range, is snapped to the first outside cell and gives the push direction. Example on a 5x5
    /// board: x = -2, y = 3 becomes (-1, 3) going ToRight. Corners match no side. Holding shows the
    /// pusher, releasing inside the ring pushes, and the camera follows both.
    /// </summary>
    void Update() {
        if(ROPopoutController.isShowingPopout){
            return;
        }
        if (currentGrabbingBox != null && canPlaceBoard && CanInteracteWithGame()) {
            //left point is (-1,n),bottom point is (n,-1),right point is (w+1,n),top point is (n,h+1),n <= w
            Vector3 mousePos = new Vector3(-999, -999, 0);
            // Read before the side checks; valid because a pusher exists only while the index is
            // inside the sequence.
            int currentBoxWidth = grabBoxWidthSequence[currentGrabbingBoxIndex];
            bool isInWithinBorder = false;
            BBoard.BoardDirection dir = BBoard.BoardDirection.ToBottom;
            Vector3 worldChessPos = Vector3.zero;

            // Runs while the button is held or on the frame it is released, so the release frame
            // still knows the chosen side.
            if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0) && currentGrabbingBox && BUIController.Instance.camPan.isPanning == false) {
                Vector3 currentMousePos = GetCurrentMousePositionInWorldChessTouchPlane();
                BBoardCell pointCell = chessBoardBase.GetCellFor2DPosition(currentMousePos);
                mousePos.x = pointCell.x;
                mousePos.y = pointCell.y;
                if (mousePos.x == -1 || mousePos.x == -2) {
                    //left is
                    if (mousePos.y >= 0 && mousePos.y < levelInfo.boardSizeY) {
                        mousePos.x = -1;
                        isInWithinBorder = true;
                        dir = BBoard.BoardDirection.ToRight;
                    }
                }
                // Bottom ring: touches below the board push upward.
                if (mousePos.y == -1 || mousePos.y == -2) {
                    if (mousePos.x >= 0 && mousePos.x < levelInfo.boardSizeX) {
                        mousePos.y = -1;
                        isInWithinBorder = true;
                        dir = BBoard.BoardDirection.ToTop;
                    }
                }
                // Right ring: touches past the last column push left.
                if (mousePos.x == levelInfo.boardSizeX || mousePos.x == levelInfo.boardSizeX + 1) {
                    if (mousePos.y >= 0 && mousePos.y < levelInfo.boardSizeY) {
                        mousePos.x = levelInfo.boardSizeX;
                        isInWithinBorder = true;
                        dir = BBoard.BoardDirection.ToLeft;
                    }
                }
                // Top ring: touches past the last row push down.
                if (mousePos.y == levelInfo.boardSizeY || mousePos.y == levelInfo.boardSizeY + 1) {
                    if (mousePos.x >= 0 && mousePos.x < levelInfo.boardSizeX) {
                        mousePos.y = levelInfo.boardSizeY;
                        isInWithinBorder = true;
                        dir = BBoard.BoardDirection.ToBottom;
                    }
                }

                if (isInWithinBorder) {
                    // ToBottom and ToTop run along x, so the pusher's cell index is its x; the
                    // other directions use y.
                    int p = (dir == BBoard.BoardDirection.ToBottom || dir == BBoard.BoardDirection.ToTop) ? (int)mousePos.x : (int)mousePos.y;
                    int max = (dir == BBoard.BoardDirection.ToBottom || dir == BBoard.BoardDirection.ToTop) ? levelInfo.boardSizeX : levelInfo.boardSizeY;
                    // Centres the pusher on the touched lane and keeps it on the board. Example:
                    // width 3 on a 5-lane side touched at lane 4 gives 4 - 1 = 3, capped at 5 - 3
                    // = 2, so lanes 2 to 4; a touch at lane 0 gives -1, raised to 0.
                    p = Mathf.Max(0, Mathf.Min(p - (currentBoxWidth - 1) / 2, max - currentBoxWidth));
                    if (dir == BBoard.BoardDirection.ToBottom || dir == BBoard.BoardDirection.ToTop) {
                        mousePos.x = p;
                    } else {
                        mousePos.y = p;
                    }

                    //reposition 
                    Vector3 newpoint = chessBoardBase.GetWorld2DPositionForCellPosition((int)mousePos.x, (int)mousePos.y);
                    worldChessPos = currentGrabbingBox.parent.InverseTransformPoint(newpoint);
                    // Tells the pusher its anchor cell so it can update its aim.
                    currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().TouchBoardPositionChanged((int)mousePos.x, (int)mousePos.y);
                }
            }
            if (Input.GetMouseButton(0) && isInWithinBorder && BUIController.Instance.camPan.isPanning == false) {
                // The pusher is drawn only in the top view, or at any time when view switching is
                // off.
                if(camState == 1 || moveCamWhenTouching317 == false){
                    currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersActive(true);
                    Vector3 offsetPos = new Vector3(0, -0.6f, 0);
                    currentGrabbingBox.localPosition = worldChessPos;
                    // Spacing between grab boxes: hand-set for widths 3 to 6, otherwise 12 /
                    // boardSizeX, for example about 1.71 on a 7-wide board. Boxes are shifted half
                    // of (width - 1) spacings so they centre over the lanes the pusher covers;
                    // width 3 also drops the downward offset.
                    float multipler = 12f / levelInfo.boardSizeX;
                    if(Instance.levelInfo.boardSizeX == 4){
                        multipler = 3.74f;
                    }else if(Instance.levelInfo.boardSizeX == 5){
                        multipler = 2.95f;
                    }else if(Instance.levelInfo.boardSizeX == 6){
                        multipler = 2.43f;
                    }
                    else if(Instance.levelInfo.boardSizeX == 3){
                        offsetPos = new Vector3(0, 0, 0);
                        multipler = 4.83f;
                    }
                    // Pushes along y lay the boxes along local x with no turn; pushes along x turn
                    // them -90 degrees and lay them along local z.
                    if (dir == BBoard.BoardDirection.ToBottom || dir == BBoard.BoardDirection.ToTop) {
                        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.localPosition = new Vector3(multipler / 2 * (currentBoxWidth - 1), 0.53f, 0);
                        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.localPosition += offsetPos;
                    } else {
                         currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
                        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.localPosition = new Vector3(0, 0.53f, multipler / 2 * (currentBoxWidth - 1));
                        currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesParent.transform.localPosition += offsetPos;
                    }
                    currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersFacing(dir);
                    currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = true;
                }
                // The first touch in the side view starts the move to the top view; isMovingCamera
                // keeps it from restarting every frame.
                if (camState == 0 && moveCamWhenTouching317 && isMovingCamera == false) {
                    StartCoroutine(MoveCamToTopView());
                }
                // Focusing turns the camera rig to face the push side: ToTop 0, ToRight 90,
                // ToBottom 180 and ToLeft -90 degrees.
                if (isCamFocusing == false && moveCamWhenTouching) {
                    isCamFocusing = true;
                    gameCamera.transform.DOLocalMove(new Vector3(-0.1460877f, 7.34f, -17f), 0.5f);
                    gameCamera.DOFieldOfView(85, 0.5f);
					gameCamera.transform.DOLocalRotate(new Vector3(24.61f, 1.89f, 0), 0.5f);
                    //rotate the chessboard
                    if (dir == BBoard.BoardDirection.ToTop) {
                        gameCamera.transform.parent.DORotate(new Vector3(0, 0, 0), 0.5f);

                    } else if (dir == BBoard.BoardDirection.ToRight) {
                        gameCamera.transform.parent.DORotate(new Vector3(0, 90, 0), 0.5f);
                    } else if (dir == BBoard.BoardDirection.ToBottom) {
                        gameCamera.transform.parent.DORotate(new Vector3(0, 180, 0), 0.5f);
                    } else if (dir == BBoard.BoardDirection.ToLeft) {
                        gameCamera.transform.parent.DORotate(new Vector3(0, -90, 0), 0.5f);
                    }
                    lastFocusDir = dir;
                } else {
                    if (lastFocusDir != dir) {
                        //need refreshing
                        isCamFocusing = false;
                    }
                }
            } else if (Input.GetMouseButton(0) && !isInWithinBorder && currentGrabbingBox) {
                // A held touch outside the ring hides the pusher and its arrows.
                currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = false;
                currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersActive(false);
            } else if (!Input.GetMouseButton(0) && currentGrabbingBox) {
                currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().grabBoxesMeshEnable = false;
                currentGrabbingBox.GetComponent<BChessboardGrabPlacer>().SetArrowShootersActive(false);
            }
            // The pushed lane is x for pushes along y and y for pushes along x, the same value the
            // clamp above produced.
            if (Input.GetMouseButtonUp(0) && isInWithinBorder && canPlaceBoard && currentGrabbingBox) {
                int pPos = (dir == BBoard.BoardDirection.ToBottom || dir == BBoard.BoardDirection.ToTop) ? (int)mousePos.x : (int)mousePos.y;
                StartCoroutine(PushGrabBox(dir, pPos ));
                if (moveCamWhenTouching317) {
                    StartCoroutine(MoveCamToSideView());
                }
                if (isCamFocusing && moveCamWhenTouching) {
                    isCamFocusing = false;
                    gameCamera.transform.DOLocalRotate(new Vector3(70, 0, 0), 0.5f);
                    gameCamera.transform.DOLocalMove(new Vector3(0, 30, -8.3f), 0.5f);
                    gameCamera.DOFieldOfView(46.2f, 0.5f);
                    gameCamera.transform.parent.DORotate(new Vector3(0, 0, 0), 0.5f);
                }
            }
            // Releasing outside the ring only returns a focused camera to its overview pose.
            if (Input.GetMouseButtonUp(0) && !isInWithinBorder && isCamFocusing && moveCamWhenTouching) {
                isCamFocusing = false;
                gameCamera.transform.DOLocalRotate(new Vector3(70, 0, 0), 0.5f);
                gameCamera.transform.DOLocalMove(new Vector3(0, 30, -8.3f), 0.5f);
                gameCamera.DOFieldOfView(46.2f, 0.5f);
                gameCamera.transform.parent.DORotate(new Vector3(0, 0, 0), 0.5f);
            }
        }
    }
    public bool CanInteracteWithGame() {
        if (BUIController.Instance.pauseUILayer.gameObject.activeSelf) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Goes to the next level. A player not logged in is sent to login instead. An open popout or
    /// an active black overlay blocks the call, and the overlay is switched on below, which blocks
    /// repeated taps. The purchase check can stop here, and otherwise the screen fades to black
    /// before loading.
    /// </summary>
    public void GoNextLevel() {
        if(PlayerPrefs.GetInt("login", 0)==0){
            RONativeBridge.Instance.Login();
            return;
        }
        if(ROPopoutController.isShowingPopout == true){
            return;
        }
        if (BUIController.Instance.blackOverlay.gameObject.activeSelf == true) {
            return;
        }
        ROAudioData.Instance.PlaySound(ROAudioData.Instance.nextButtonSound);
        Debug.Log("NextLevel:"+ (BLogicController.Instance.CurrentLevel()+1) + "CurrentLatestLevel :" + BLogicController.Instance.CurrentLatestLevel());
        if (BLogicController.Instance.GetIFNextPopPurchase()) {
            int nidx = BLogicController.Instance.CurrentLevel() + 1;
            // A purchase popout replaces the move when the next index is at or past both the
            // latest level reached and the first paid level, the chapter is not unlocked, and the
            // index is below the level total. The current level is still advanced.
            if (nidx >= BLogicController.Instance.CurrentLatestLevel() && nidx >= BLogicController.Instance.GetStartPayLevel() && PlayerPrefs.GetInt("chapterUnlocked", 0) == 0 && nidx < BLogicController.totalLevelNum) {
                BLogicController.Instance.SetCurrentLevel(BLogicController.Instance.CurrentLevel() + 1);
                BUIController.Instance.createPurchasePopout();
                return;
            }
        }
        BUIController.Instance.blackOverlay.gameObject.SetActive(true);
        ROHelper.ChangeAlpha(BUIController.Instance.blackOverlay.GetComponent<Image>(), 0);
        BUIController.Instance.blackOverlay.GetComponent<Image>().DOFade(1, 1).OnComplete(() => {
            BLogicController.Instance.SetCurrentLevel(BLogicController.Instance.CurrentLevel() + 1);
            // Runs after the increment: with N levels, finishing index N - 1 sets the level to N,
            // and N + 1 > N shows the closing message, which returns to the menu scene.
            if(BLogicController.Instance.CurrentLevel() + 1 > BLogicController.totalLevelNum){
                string itemTitle = BLogicController.GetTranslation("CONGRATS");
                string itemContent = BLogicController.GetTranslation("FINSH_LEVELS");
                ROPopoutController.CreatePopoutAlert(itemTitle, itemContent, ROPopoutController.PopoutWindowAlertType.ConfrimMessage, (ROPopoutController source, ROPopoutController.PopoutWindowAlertActionType actionType) => {
                    Application.LoadLevel("menu");
                }, string.Empty);
            }else{
                Application.LoadLevel("chessboard");
            }
        });
    }
	/// <summary>
	/// Tweens the camera over 0.5 s to look straight down with orthographic size 15.1; camState
	/// becomes 1 only after the tween time has passed, so Update shows the pusher only once the
	/// view has arrived.
	/// </summary>
	public IEnumerator MoveCamToTopView(){
		float time = 0.5f;
		isMovingCamera = true;
		gameCamera.transform.DOLocalMove (new Vector3 (-0.1f, 50.1f, 0f), time);
		gameCamera.DOOrthoSize (15.1f, time);
		gameCamera.transform.DORotate(new Vector3(90, 0, 0), time);
		yield return new WaitForSeconds (time);
		isMovingCamera = false;
		camState = 1;
	}
	/// <summary>
	/// Tweens back to the angled side view with orthographic size 18.2, then sets camState to 0.
	/// </summary>
	public IEnumerator MoveCamToSideView(){
		float time = 0.5f;
		isMovingCamera = true;
		gameCamera.transform.DOLocalMove (new Vector3 (46.9f, 51.54f, 46.3f), time);
		gameCamera.DOOrthoSize (18.2f, time);
		gameCamera.transform.DORotate(new Vector3(39.8f, 225.172f, 0), time);
		yield return new WaitForSeconds (time);
		isMovingCamera = false;
		camState = 0;
	}
    /// <summary>
    /// Marks the tutorial active and shows its layer before starting it.
    /// </summary>
    public void StartTut() {
        isInTut = true;
        tutLayer.gameObject.SetActive(true);
        tutLayer.StartTut();
    }
    public IEnumerator IEStartTut(){
        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Plays the closing scene. The grabber and blackboard roots are detached first, keeping their
    /// world poses, so later changes to their former parents no longer move them. Level 0, or a
    /// level where ShouldShowStyleEnd is true, gets the style's own ending, and other levels play
    /// the second success clip.
    /// </summary>
    public IEnumerator IEGameComplete(){
        ROAudioData.Instance.PlaySound(ROAudioData.Instance.wingoupSound);
        blockPreview.transform.parent.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
        grabberRoot.parent = null;
        blackboardRoot.parent = null;
        if(BLogicController.Instance.CurrentLevel() == 0 || BLogicController.Instance.ShouldShowStyleEnd()){
            if(style2){
                style2.ShowEndAnimation();
            }else{
                rootAnimator.Play("gameSuccess");
            }
        }else{
            rootAnimator.Play("gameSucess2");
        }
        // In style 4 the surroundings, the ground and the board rise 60 units over 3 s after a 2.5
        // s pause.
        if(BLogicController.Instance.GetCurrentStyle() == 4){
            yield return new WaitForSeconds(2.5f);
            outsidePlane.DOLocalMove(outsidePlane.localPosition + new Vector3(0, 60, 0), 3);
            groundTop.parent.DOLocalMove(groundTop.parent.localPosition + new Vector3(0, 60, 0), 3);
            this.chessBoardBase.transform.DOLocalMove(groundTop.parent.localPosition + new Vector3(0, 60, 0), 3);
        }

        Vector3 parentrot = BUIController.Instance.camPan.transform.rotation.eulerAngles;
        Vector3 p = nextButton.rotation.eulerAngles;
        // The next button's yaw is set to the camera pan's yaw plus 45 degrees, and set again
        // below after the waits using the yaw read at that time.
        nextButton.rotation = Quaternion.Euler(new Vector3(p.x, parentrot.y + 45 , p.z));
        BUIController.Instance.pauseButton.GetComponent<Image>().DOFade(0, 0.3f);
        BUIController.Instance.pauseButton.interactable = false;
        BUIController.Instance.replayButton.GetComponent<Image>().DOFade(0, 0.3f);
        BUIController.Instance.replayButton.interactable = false;
        BUIController.Instance.stepTut.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
        BUIController.Instance.gameUILayer.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
        yield return new WaitForSeconds(0.3f);
        // isGameFinished is set after the UI fade time, with about a second of waits still to
        // follow.
        BLogicController.Instance.isGameFinished = true;
        yield return new WaitForSeconds(0.3f);
        yield return null;
        yield return new WaitForSeconds(0.7f);
        Vector3 parentrotx = BUIController.Instance.camPan.transform.rotation.eulerAngles;
        Vector3 px = nextButton.rotation.eulerAngles;
        nextButton.rotation = Quaternion.Euler(new Vector3(px.x, parentrotx.y + 45 , px.z));
        // Styles 2, 4 and 5 read PBStyle3 from the style object and style 3 reads PBStyle2; each
        // gets the same yaw and is centred in x and z, and style 2 first waits 2 s more.
        if(BLogicController.Instance.GetCurrentStyle() == 2){
            yield return new WaitForSeconds(2);
            PBStyle3 style = Instance.style2.transform.GetComponent<PBStyle3>();
            px = style.nextButton.rotation.eulerAngles;
            style.nextButton.rotation = Quaternion.Euler(new Vector3(px.x, parentrotx.y + 45 , px.z));
            style.nextButton.localPosition = new Vector3(0,style.nextButton.localPosition.y, 0);
        }else if(BLogicController.Instance.GetCurrentStyle() == 3){
            PBStyle2 style = Instance.style2.transform.GetComponent<PBStyle2>();
            px = style.nextButton.rotation.eulerAngles;
            style.nextButton.rotation = Quaternion.Euler(new Vector3(px.x, parentrotx.y + 45 , px.z));
            style.nextButton.localPosition = new Vector3(0,style.nextButton.localPosition.y, 0);
        }else if(BLogicController.Instance.GetCurrentStyle() == 4){
            PBStyle3 style = Instance.style2.transform.GetComponent<PBStyle3>();
            px = style.nextButton.rotation.eulerAngles;
            style.nextButton.rotation = Quaternion.Euler(new Vector3(px.x, parentrotx.y + 45 , px.z));
            style.nextButton.localPosition = new Vector3(0,style.nextButton.localPosition.y, 0);
        }else if(BLogicController.Instance.GetCurrentStyle() == 5){
            PBStyle3 style = Instance.style2.transform.GetComponent<PBStyle3>();
            px = style.nextButton.rotation.eulerAngles;
            style.nextButton.rotation = Quaternion.Euler(new Vector3(px.x, parentrotx.y + 45 , px.z));
            style.nextButton.localPosition = new Vector3(0,style.nextButton.localPosition.y, 0);
        }
    }
    /// <summary>
    /// Sets a target effect's local offset and scale for board widths 3 to 7; other widths keep
    /// their values. With lt true, the matched state, it rises to bottomHeight + 0.3 (+0.6 on width
    /// 6, -0.35 on width 3) at full scale. Example: bottomHeight 1.5 on a 5-wide board gives y 1.8.
    /// </summary>
    void RefreshTargetEffect(Transform effect, bool lt){
        if(board.boardWidth == 3){
            effect.localPosition = new Vector3(0, 0.05f, 0);
            effect.localScale = new Vector3(0.93f,0.93f,0.93f);
        }else if(board.boardWidth == 4){
            effect.localPosition = new Vector3(0, 0.05f, 0);
            effect.localScale = new Vector3(0.817f,0.817f,0.817f);
        }else if(board.boardWidth == 5){
            effect.localPosition = new Vector3(0, 0.08f, 0);
            effect.localScale = new Vector3(0.817f,0.817f,0.817f);
        }else if(board.boardWidth == 6){
            effect.localPosition = new Vector3(0, 0.11f, 0);
            effect.localScale = new Vector3(0.87f,0.87f,0.87f);
        }else if(board.boardWidth == 7){
            effect.localPosition = new Vector3(0, 0.08f, 0);
            effect.localScale = new Vector3(0.87f,0.87f,0.87f);
        }
        if(lt){
            Vector3 oldd = effect.localPosition;
            oldd.y = bottomHeight + 0.3f;//tar y
            if(board.boardWidth == 6){
                oldd.y = bottomHeight + 0.6f;
            }
            if(board.boardWidth == 3){
                oldd.y = bottomHeight - 0.35f;
            }
            effect.localPosition = oldd;
            effect.localScale = new Vector3(1,1,1);
        }
    }
    /// <summary>
    /// Reads the whole screen into an RGB PNG under persistentDataPath, replacing the previous
    /// file. ReadPixels reads the current render target, whole only at the end of a frame.
    /// </summary>
    public string CaptureScreenshot(){
        // Covers the full screen from (0, 0).
        Rect region = new Rect (Screen.width * 0f, Screen.height * 0f, Screen.width * 1f, Screen.height * 1.0f);

        //Create a new texture with the width and height of the screen
        Texture2D texture = new Texture2D ((int)region.width, (int)region.height, TextureFormat.RGB24, false);
        //Read the pixels in the Rect starting at 0,0 and ending at the screen's width and height
        texture.ReadPixels (region, 0, 0);
        texture.Apply ();
        byte[] bytes = texture.EncodeToPNG();
        string saveto = Application.persistentDataPath + "/screenshot.png";
        // The fixed file name means each capture overwrites the last; the path is returned for
        // GameSuccess to store.
        System.IO.File.WriteAllBytes(saveto, bytes);
        return saveto;
    }
    /// <summary>
    /// Sets up the intro drop: every target is reset to unmatched, then each block is raised by a
    /// random whole number of units from 8 to 19, and a pole is placed under each bottom mesh to
    /// fill the gap. IEGameStartDropBlocksAnimation reads startUpDistance and linkedStartPoles, so
    /// this must run first.
    /// </summary>
    public IEnumerator IEGameStartLiftBlocksAnimation(){
        List<Vector3> tarsx = new List<Vector3> (levelInfo.targetCellVects);
        foreach (Vector3 t in tarsx) {
            BHintPositionObject obj = FindHintObjectAtCellPos ((int)t.x, (int)t.y);
            PBTargetEffect target = obj.GetComponentInChildren<PBTargetEffect>();
            if(style2){
                target.bottomImage.DOColor(style2.bottomImageNotMatchedColor,0.3f);
                target.bottomIconImage.DOColor(style2.bottomImageNotMatchedColor,0.3f);
                target.blackOverlay.DOColor(style2.bottomImageNotMatchedColor,0.3f);
            }else{
                target.bottomImage.DOColor(target.notMatchedColor,0.3f);
                target.bottomIconImage.DOColor(target.notMatchedColor,0.3f);
                target.blackOverlay.DOColor(target.notMatchedColor,0.3f);
            }
            target.par.emissionRate = target.targetEmitRate;
            target.stopped = false;
            target.matchState = 0;
            RefreshTargetEffect (target.transform, false);
        }
        for (int i = 0; i < blocks.Count; i++) {
            BBlockObject blo = blocks[i];
            Transform go = blo.transform;
            blo.enabled = false;
            Vector3 oldPos = go.localPosition;
            MeshRenderer[] ms = go.GetComponentsInChildren<MeshRenderer>();
            blo.startUpDistance = UnityEngine.Random.Range(8,20);
            for (int j = 0; j < ms.Length; j++) {
                MeshRenderer m= ms[j];
                // The pole takes the bottom's footprint in x and z. Its y scale is startUpDistance
                // / pole height * scale * 1.2 - 0.1; for example, 10 units with a 2-unit pole at
                // scale 1 gives 5.9.
                if(m.material.name.Contains("Bottom") ){
                    Bounds bottomBounds = m.bounds;
                    Transform place = Instantiate(startUpPole);
                    place.position = m.transform.position;
                    blo.linkedStartPoles.Add(place);
                    Vector3 s = place.localScale;
                    float curH = place.GetComponentInChildren<MeshRenderer>().bounds.extents.y * 2;
                    place.localScale = new Vector3(bottomBounds.extents.x* 2,blo.startUpDistance/curH * place.localScale.y*1.2f -0.1f, bottomBounds.extents.z * 2);
                }
            }
            oldPos.y += blo.startUpDistance;
            go.localPosition = oldPos;
        }
        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// After 2 s, each block is shown and dropped back by its startUpDistance over 1 s with its own
    /// random delay of up to 0.5 s. Its poles shrink to zero height with the same delay and are
    /// hidden. Target colours are refreshed 1.5 s later, after every drop has finished.
    /// </summary>
    public IEnumerator IEGameStartDropBlocksAnimation(){
        yield return new WaitForSeconds(2f);
        for (int i = 0; i < blocks.Count; i++) {
            BBlockObject blo = blocks[i];
            Transform go = blo.transform;
            go.gameObject.SetActive(true);
            float del = UnityEngine.Random.Range(0,0.5f);
            go.DOLocalMoveY (-blo.startUpDistance, 1).SetEase(Ease.OutSine, 0).SetRelative ().SetDelay(del);
            for (int j = 0; j < blo.linkedStartPoles.Count; j++) {
                Transform p = blo.linkedStartPoles[j];
                p.DOScaleY(0, 1).SetEase(Ease.OutSine, 0).SetDelay(del).OnComplete(()=>{
                    p.gameObject.SetActive(false);
                });
            }
        }
        yield return new WaitForSeconds(1.5f);
        CheckGameMatchEffec ();
    }
}
