/*
 * Builds each scene's objects in code and registers the builders with EngineHost under scene
 * names. Every builder except Ship first calls Common for the shared logic and audio objects. The
 * menu and board scenes then call Prefabs, which makes the popups, effects, style presets and one
 * level prefab per Levels map once, and caches them in pf until RegisterAll clears it. Chessboard
 * wires the game controller, camera, touch plane and UI to those prefabs, and Level turns a text
 * map into the board mesh, target markers and block objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;
using Com.LuisPedroFonseca.ProCamera2D;
using Object = UnityEngine.Object;

// The scenes and prefabs the editor's scene files would hold, built in code (blank placeholders for art).
public static class Scenes {
	public const float Board = 14.6f; // the board's world width, centred at the origin
	// Levels: steps|rows, top row first. A letter is a block cell (one letter one block), '+' a target,
	// a small letter a block cell standing on a target.
	public static readonly string[] Levels = {
		"1,1|.D./.+./A.B",
		"2,1|A..+/..../..../+..B",
		"3,1|..C../...../..+../..D../A...+",
		"1,2|EE..++/....../.....S/.....+/....../.....B",
		"1,1,2|...C.../......./...+.../...D.../......./......./A.....+",
	};

	public static void RegisterAll() {
		// Dropping the cache makes the next scene build fresh prefabs instead of reusing ones from
		// an earlier registration.
		pf = null;
		EngineHost.RegisterScene("menu", Menu);
		EngineHost.RegisterScene("chessboard", Chessboard);
		EngineHost.RegisterScene("story", Story);
		EngineHost.RegisterScene("ship", Ship);
	}

	static GameObject G(string n, Transform p = null, bool on = true, bool ui = false) {
		// Objects under a RectTransform, or asked for as UI, get a RectTransform so canvas layout
		// applies to them.
		GameObject g = ui || p is RectTransform ? new GameObject(n, typeof(RectTransform)) : new GameObject(n);
		// Passing false keeps the new object's local position, rotation and scale instead of
		// preserving world values.
		if (p) g.transform.SetParent(p, false);
		// With on false the object starts inactive until game code turns it on.
		g.SetActive(on);
		return g;
	}
	static T C<T>(string n, Transform p = null, bool on = true) where T : Component => G(n, p, on).AddComponent<T>();
	static Transform T(string n, Transform p = null, bool on = true) => G(n, p, on).transform;
	static Text Tx(string n, Transform p, string s = "", bool on = true) { Text t = C<Text>(n, p, on); t.text = s; return t; }
	static Button Bt(string n, Transform p, bool on = true) { GameObject g = G(n, p, on); g.AddComponent<Image>(); return g.AddComponent<Button>(); }
	static CanvasGroup Cg(string n, Transform p, bool on = true) => C<CanvasGroup>(n, p, on);
	static T P<T>(T o) where T : Object => EngineHost.AsPrefab(o);
	/// <summary>
	/// Sets only the renderer's local bounds, centred at c with size s, and its material's name; no
	/// mesh is assigned.
	/// </summary>
	static MeshRenderer M(string n, Transform p, Vector3 c, Vector3 s, string mat = "Default") {
		MeshRenderer r = C<MeshRenderer>(n, p);
		r.localBounds = new Bounds(c, s);
		r.material.name = mat;
		return r;
	}
	static Transform Canvas() {
		GameObject g = G("Canvas", null, true, true);
		g.AddComponent<Canvas>();
		g.AddComponent<CanvasGroup>();
		((RectTransform)g.transform).sizeDelta = new Vector2(1280, 720);
		return g.transform;
	}
	static T Asset<T>(string n) where T : Object, new() { T a = new T(); a.name = n; return a; }
	/// <summary>
	/// Sets the message name "GoNextLevel" and its target object; the style presets pass null as
	/// the target.
	/// </summary>
	static void NextButton(GameObject g, GameObject target) {
		tk2dButton b = g.AddComponent<tk2dButton>();
		b.messageName = "GoNextLevel";
		b.targetObject = target;
		g.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
		g.AddComponent<MeshRenderer>();
	}

	// What every scene has: the game-wide logic and the sounds (the first ones loaded stay).
	static void Common() {
		// Created only when none exists, so building another scene does not add a second
		// BLogicController.
		if (!Object.FindObjectOfType<BLogicController>()) G("BLogicController").AddComponent<BLogicController>();
		if (ROAudioData.Instance) return;
		GameObject g = G("Audio");
		ROAudioData a = g.AddComponent<ROAudioData>();
		a.backgroundMusic = g.AddComponent<AudioSource>();
		a.musics.Add(Asset<AudioClip>("normal"));
		a.woosh = Asset<AudioClip>("woosh"); a.buttonSound = Asset<AudioClip>("button"); a.intoGameSound = Asset<AudioClip>("intoGame");
		a.pushoutSound = Asset<AudioClip>("pushout"); a.pushhitSound = Asset<AudioClip>("pushhit"); a.pushWrongSound = Asset<AudioClip>("pushWrong");
		a.outofmovesSound = Asset<AudioClip>("outofmoves"); a.winSound = Asset<AudioClip>("win"); a.wingoupSound = Asset<AudioClip>("wingoup");
		a.nextButtonSound = Asset<AudioClip>("next");
	}

	/// <summary>
	/// Prefab references shared by the builders: the bottom boards are ordered by board width, the
	/// style presets by style number and the level prefabs by level index.
	/// </summary>
	class Pf {
		public Transform pusher, blink, wallBlink, dot, effect, pole;
		public Transform[] levels;
		public List<Transform> bottoms = new List<Transform>();
		public List<GameObject> styles = new List<GameObject>();
		public PBStepSingle step;
	}
	static Pf pf;

	// Prefabs and the popups for Resources.Load, made once (while a builder runs, so no Awake).
	static Pf Prefabs() {
		if (pf != null) return pf;
		pf = new Pf();
		// Triples of resource path, title and content; an empty string leaves that text blank.
		string[] pops = { "Windows/PopoutAlert", "", "", "Windows/PopoutConfirmPurchase", "UNLOCK ALL LEVELS", "Play every level for one small price?",
			"Windows/PopoutConfirmWatchVideo", "OUT OF TRIES", "Watch a video to play on?", "Windows/PopoutConfirmUpgradeSuccess", "THANK YOU", "" };
		for (int i = 0; i < pops.Length; i += 3) {
			// Substring(8) drops the leading "Windows/", so the object is named "PopoutAlert"
			// while it is registered under the full path.
			GameObject g = G(pops[i].Substring(8), null, true, true);
			ROPopoutController p = g.AddComponent<ROPopoutController>();
			p.titleText = Tx("Title", g.transform, pops[i + 1]);
			p.contentText = Tx("Content", g.transform, pops[i + 2]);
			Bt("Confirm", g.transform);
			p.cancelButton = Bt("Cancel", g.transform);
			Resources.Register(pops[i], P(g));
		}
		GameObject dot = G("Dot", null, true, true);
		dot.AddComponent<Image>();
		// The step prefab is given the dot prefab to build its dots from.
		pf.step = P(C<PBStepSingle>("Step", null));
		pf.step.singleDotPrefab = P(dot.transform);
		pf.blink = P(C<SpriteRenderer>("Blink").transform);
		pf.wallBlink = P(C<SpriteRenderer>("WallBlink").transform);
		pf.dot = P(C<SpriteRenderer>("HintDot").transform);
		pf.pole = T("Pole");
		M("PoleMesh", pf.pole, new Vector3(0, 0.5f, 0), Vector3.one);
		// Marked as a prefab only after its mesh child is added, so the prefab includes that
		// child.
		P(pf.pole);
		PBTargetEffect e = C<PBTargetEffect>("TargetEffect");
		e.par = e.gameObject.AddComponent<ParticleSystem>();
		e.blackOverlay = C<SpriteRenderer>("Overlay", e.transform);
		e.bottomImage = C<SpriteRenderer>("Bottom", e.transform);
		e.bottomIconImage = C<SpriteRenderer>("Icon", e.transform);
		e.timerMinMax = new Vector2(1, 3);
		e.startLocalScale = Vector3.one;
		e.fullLocalScale = Vector3.one * 1.3f;
		e.matchedColor = new Color(0.62f, 0.76f, 0.13f, 1);
		e.notMatchedColor = Color.white;
		pf.effect = P(e.transform);
		BChessboardGrabPlacer gp = C<BChessboardGrabPlacer>("Pusher");
		gp.grabBoxesParent = T("GrabBoxes", gp.transform);
		gp.arrowShooter = M("Arrow", gp.transform, Vector3.zero, Vector3.one).transform;
		// Grab boxes are 0.95 of a unit across, slightly narrower than a unit cell.
		gp.grabBoxPrefab = P(M("GrabBox", null, Vector3.zero, new Vector3(0.95f, 1, 0.95f), "grabBox").transform);
		pf.pusher = P(gp.transform);
		// Five bottom boards for widths 3 to 7, so index w - 3 holds the one for a w-wide board;
		// each is two units wider than the board and sits 2 below it.
		for (int w = 3; w <= 7; w++) pf.bottoms.Add(P(M("BottomBoard" + w, null, new Vector3(0, -2, 0), new Vector3(Board + 2, 2, Board + 2)).transform));
		// Style n is stored at index n - 1.
		for (int s = 1; s <= 5; s++) pf.styles.Add(P(Style(s)));
		pf.levels = new Transform[Levels.Length];
		for (int i = 0; i < Levels.Length; i++) pf.levels[i] = P(Level(i));
		return pf;
	}

	// Style presets: 1 plain with the ocean; 3 PBStyle2; 2, 4, 5 PBStyle3. The preset is scaled by
	// (2.41, 23.9, 2.41) and put 2.7 below the board, so "Props" undoes that to work in world units.
	static GameObject Style(int n) {
		GameObject s = G("Style" + n);
		if (n == 1) {
			C<Kirnu.OceanWaver>("StyleOcean", s.transform);
			return s;
		}
		// A PBStyle3 is held in a PBStyle2 variable, so the settings below apply to both kinds.
		PBStyle2 st = n == 3 ? s.AddComponent<PBStyle2>() : s.AddComponent<PBStyle3>();
		Transform pr = T("Props", s.transform);
		pr.localScale = new Vector3(1 / 2.41195f, 1 / 23.88639f, 1 / 2.41196f);
		// 2.7 / 23.88639 in the preset's local units lands 2.7 world units up, which puts Props
		// back at board height.
		pr.localPosition = new Vector3(0, 2.7f / 23.88639f, 0);
		GameObject nb = G("StyleNextButton", pr);
		nb.transform.localPosition = new Vector3(0, -10, 0); // under the ground until the end animation raises it
		NextButton(nb, null);
		st.nextButton = nb.transform;
		st.style2TreeAnimation = C<Animation>("Tree", pr, false);
		st.style2BlastEffectPrefab = P(C<ParticleSystem>("Blast").gameObject);
		st.style2TextureForTops = Asset2();
		st.bottomImageMatchedColor = new Color(0.87f, 0.8f, 0, 1);
		st.bottomImageNotMatchedColor = Color.white;
		for (int i = 0; i < 8; i++) {
			// Eight boxes, 45 degrees apart on a circle of radius 13 around the centre: i = 2
			// gives (0, 0, 13), outside the board's half-width of 7.3.
			float a = i * Mathf.PI / 4;
			GameObject b = G("Box" + i, pr);
			b.transform.localPosition = new Vector3(13 * MathF.Cos(a), 0, 13 * MathF.Sin(a));
			b.AddComponent<PBTapObject>();
			b.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
			b.AddComponent<MeshRenderer>();
		}
		return s;
	}
	static Texture2D Asset2() { Texture2D t = new Texture2D(4, 4); t.name = "tops"; return t; }

	// A level prefab from its map: BChessboardBase + BLevelInfo, the board mesh, the blocks and targetPlane.
	static Transform Level(int i) {
		// The steps come before '|' and the rows after it. The row count sets both board sizes, so
		// every row must be at least that long.
		string[] parts = Levels[i].Split('|'), rows = parts[1].Split('/');
		int w = rows.Length;
		// c is one cell's world width and h is half the board: with 3 rows, c = 14.6 / 3 ≈ 4.87
		// and h = 7.3.
		float c = Board / w, h = Board / 2;
		// Maps cell (x, y) to the world centre of that cell on the ground plane, with y running
		// along world z; cell (0, 0) of a 3-wide board is about (-4.87, 0, -4.87).
		Func<float, float, Vector3> W = (x, y) => new Vector3(-h + (x + 0.5f) * c, 0, -h + (y + 0.5f) * c);
		GameObject r = G("Level" + (i + 1));
		BChessboardBase b = r.AddComponent<BChessboardBase>();
		BLevelInfo li = r.AddComponent<BLevelInfo>();
		li.boardSizeX = li.boardSizeY = w;
		foreach (string s in parts[0].Split(',')) li.grabSequence.Add(int.Parse(s));
		b.chessboardTrasform = M("BoardMesh", r.transform, new Vector3(0, -0.5f, 0), new Vector3(Board, 1, Board), "board").transform;
		b.chessBoardBlocksParent = T("Blocks", r.transform);
		Transform tp = T("targetPlane", b.chessBoardBlocksParent);
		SortedDictionary<char, List<Vector2>> cells = new SortedDictionary<char, List<Vector2>>();
		for (int y = 0; y < w; y++) {
			for (int x = 0; x < w; x++) {
				// Strings are top row first, so y = 0 reads the last string: in level 1, "A.B" is
				// row 0 and A sits at (0, 0).
				char ch = rows[w - 1 - y][x];
				// '+' and small letters both mark a target; a small letter then falls through and
				// also makes a block cell.
				if (ch == '+' || char.IsLower(ch)) {
					Transform t = T("Target", tp);
					t.position = W(x, y);
					t.gameObject.AddComponent<BHintPositionObject>();
				}
				if (!char.IsLetter(ch)) continue;
				ch = char.ToUpper(ch);
				// The same letter makes one block from whatever cells it appears in, and the
				// sorted dictionary builds the blocks in letter order.
				if (!cells.ContainsKey(ch)) cells[ch] = new List<Vector2>();
				cells[ch].Add(new Vector2(x, y));
			}
		}
		foreach (KeyValuePair<char, List<Vector2>> kv in cells) {
			Vector2 o = kv.Value[0];
			// The block's origin is the smallest x and smallest y over its cells, which need not
			// be one of its cells; each cell is stored as an offset from it. Level 4's E at (0, 5)
			// and (1, 5) gives origin (0, 5) and shapes (0, 0) and (1, 0).
			foreach (Vector2 v in kv.Value) o = new Vector2(Mathf.Min(o.x, v.x), Mathf.Min(o.y, v.y));
			BBlockObject bo = C<BBlockObject>("Block" + kv.Key, b.chessBoardBlocksParent);
			bo.transform.position = W(o.x, o.y);
			foreach (Vector2 v in kv.Value) {
				Vector2 d = v - o;
				bo.blockCellShapes.Add(d);
				Vector3 at = new Vector3(d.x * c, 0, d.y * c);
				// Cell footprints are 92% of a cell so neighbouring blocks show a gap; the top
				// piece is raised 1.5 above the bottom one.
				M("Bottom", bo.transform, new Vector3(0, 0.5f, 0), new Vector3(c * 0.92f, 1, c * 0.92f), "Bottom").transform.localPosition = at;
				M("Top", bo.transform, new Vector3(0, 1.25f, 0), new Vector3(c * 0.92f, 2.5f, c * 0.92f), "blocktop").transform.localPosition = at + new Vector3(0, 1.5f, 0);
			}
		}
		return r.transform;
	}

	static void Menu() {
		Common();
		Prefabs();
		Transform cv = Canvas();
		GameObject hg = G("Home", cv);
		Transform ht = hg.transform;
		PBHomeController h = hg.AddComponent<PBHomeController>();
		h.homeGroup = hg.AddComponent<CanvasGroup>();
		h.circleImage = C<Image>("Circle", ht);
		h.titleText = Tx("Title", ht, "PUZZLE BLOCKS");
		h.titleSubText = Tx("SubTitle", ht, "PUZZLE BLOCKS");
		h.settingsButton = Bt("Settings", ht).image;
		h.startButton = Bt("Start", ht);
		h.backButton = Bt("Back", ht, false).image;
		h.weiboButton = Bt("Weibo", ht);
		h.UpgradeButton = Bt("Upgrade", ht);
		h.UpgradeImage = h.UpgradeButton.image;
		h.upgradeText = Tx("UpgradeText", ht);
		h.upgradeSps = new[] { Asset<Sprite>("upgrade"), Asset<Sprite>("upgraded") };
		h.board = T("MenuBoard");
		h.block = T("MenuBlock", h.board);
		// The level list starts inactive, with its start position 800 below its resting place at
		// zero.
		GameObject lv = G("Levels", cv, false);
		PBLevelMenu lm = lv.AddComponent<PBLevelMenu>();
		h.levels = lv.transform;
		h.menuStartPos = new Vector3(0, -800, 0);
		h.menuEndPos = Vector3.zero;
		lm.indicator = Cg("Indicator", lv.transform).transform;
		// Five page marks, eight level buttons each carrying a "Number" text, and five centre
		// boxes.
		for (int i = 0; i < 5; i++) C<Image>("Page" + (i + 1), lm.indicator);
		for (int i = 0; i < 8; i++) {
			Button b = Bt("Level" + (i + 1), lv.transform);
			Tx("Number", b.transform);
			lm.levelButtons.Add(b);
		}
		for (int i = 0; i < 5; i++) lm.centerBoxes.Add(T("CenterBox" + (i + 1), lv.transform));
		h.infoCanvas = Cg("Info", cv, false);
		Tx("About", h.infoCanvas.transform, "A puzzle of pushing blocks.");
		GameObject logo = G("Logo", h.infoCanvas.transform);
		logo.AddComponent<SpriteRenderer>();
		h.logoAnim = logo.AddComponent<Animator>();
		h.logoAnim.enabled = false;
		h.logoFirstSp = Asset<Sprite>("logo");
		h.blackOverLayer = Cg("BlackOverLayer", cv);
	}

	static void Chessboard() {
		Common();
		Pf p = Prefabs();
		GameObject root = G("Root");
		Transform rt = root.transform;
		// The controller sits under "Grabber", and that parent becomes grabberRoot.
		GameObject gc = G("GameController", T("Grabber", rt));
		BChessGameController g = gc.AddComponent<BChessGameController>();
		g.rootAnimator = root.AddComponent<Animation>();
		g.grabberRoot = gc.transform.parent;
		g.groundTop = T("GroundTop", T("Ground", rt));
		g.chessBoardBaseParent = T("Board", rt);
		g.outsidePlane = T("OutsidePlane", rt);
		g.blackboardRoot = T("Blackboard", rt);
		GameObject nb = G("NextButton", rt);
		nb.transform.localPosition = new Vector3(0, -10, 0); // under the ground until "gameSuccess" raises it
		// The button's target is the game controller's object.
		NextButton(nb, gc);
		g.nextButton = nb.transform;
		g.firstOcean = M("Ocean", null, new Vector3(0, -3, 0), new Vector3(200, 1, 200)).gameObject;
		g.snowingParticle = C<ParticleSystem>("Snow").transform;
		g.placerBlockPrefab = p.pusher;
		g.hitBlinkPrefab = p.blink;
		g.wallHitBlinkPrefab = p.wallBlink;
		g.hintObjectTopDotPrefab = p.dot;
		g.hintPositionObjectEffectPrefab = p.effect;
		g.startUpPole = p.pole;
		g.bottomBoardPrefabs = p.bottoms;
		g.stylePresets = p.styles;
		g.chessboardLevels = p.levels;

		// The camera rig and the game camera, in the side view MoveCamToSideView returns to.
		GameObject rig = G("CameraRig");
		BCameraPan pan = rig.AddComponent<BCameraPan>();
		GameObject cg = G("GameCamera", rig.transform);
		cg.tag = "MainCamera";
		cg.transform.localPosition = new Vector3(46.9f, 51.54f, 46.3f);
		cg.transform.localRotation = Quaternion.Euler(39.8f, 225.172f, 0);
		Camera cam = g.gameCamera = cg.AddComponent<Camera>();
		cam.orthographic = true;
		// An orthographic size of 18.2 shows 36.4 world units from top to bottom.
		cam.orthographicSize = 18.2f;
		PBCameraEffectController fx = cg.AddComponent<PBCameraEffectController>();
		cg.AddComponent<BloomOptimized>();
		g.bloomEffect = cg.AddComponent<Bloom>();
		g.bloomEffect.enabled = false;
		fx.chromaticEffect = cg.AddComponent<Bloom>(); // stands for the chromatic image effect
		fx.chromaticEffect.enabled = false;
		g.cam = cg.AddComponent<ProCamera2D>();
		cg.AddComponent<ProCamera2DShake>();

		// The touch plane: the board and two cells around it (of the widest cells, a 3-wide board).
		GameObject tp = G("TouchPlane");
		tp.layer = 8;
		// 1 << 8 = 256, a mask matching only layer 8, the touch plane's layer.
		g.touchLayerMask = 1 << 8;
		BoxCollider bc = tp.AddComponent<BoxCollider>();
		bc.center = new Vector3(0, -0.05f, 0);
		// Seven cells of a 3-wide board (3 + 2 + 2 cells of 14.6 / 3) come to about 34.07 units
		// square; the box is 0.1 thick and centred at -0.05, so its top face is at y = 0.
		bc.size = new Vector3(Board * 7 / 3, 0.1f, Board * 7 / 3);

		Transform cv = Canvas();
		BUIController ui = C<BUIController>("UI", cv);
		ui.rootCanvas = cv.GetComponent<Canvas>();
		ui.camPan = pan;
		// The level number is a world-space TextMeshPro under Root, not on the canvas.
		ui.levelTextMesh = C<TextMeshPro>("LevelNumber", rt);
		GameObject gl = G("GameUI", cv);
		gl.AddComponent<CanvasGroup>();
		gl.AddComponent<SpriteRendererGroup>();
		C<SpriteRenderer>("Frame", gl.transform);
		ui.gameUILayer = gl.transform;
		ui.stepBackButton = Bt("StepBack", gl.transform);
		ui.resetBackButton = Bt("Reset", gl.transform);
		ui.saveLevelButton = Bt("SaveLevel", gl.transform);
		ui.menuButton = Bt("Menu", gl.transform);
		ui.pauseButton = Bt("Pause", gl.transform);
		ui.replayButton = Bt("Replay", gl.transform);
		ui.stepBackShowingIcon = C<Image>("StepBackIcon", cv, false);
		GameObject pl = G("PauseLayer", cv, false);
		pl.AddComponent<CanvasGroup>();
		pl.AddComponent<BPauseMenu>();
		ui.pauseUILayer = pl.transform;
		ui.musicButton = Bt("Music", pl.transform).transform;
		ui.soundButton = Bt("Sound", pl.transform).transform;
		ui.pauseLayerLevelText = C<TextMeshProUGUI>("PauseLevelText", pl.transform);
		ui.failedUI = Cg("Failed", cv, false).transform;
		Tx("FailedText", ui.failedUI, "OUT OF MOVES");
		ui.failedShareUI = Cg("FailedShare", cv, false).transform;
		ui.successUI = Cg("Success", cv, false).transform;
		ui.successShareUI = Cg("SuccessShare", cv, false).transform;
		ui.levelText = Tx("LevelText", cv);
		ui.overlayBlack = C<Image>("OverlayBlack", cv);
		ui.overlayBlack.color = Color.black;
		ui.titleTransform = T("Title", cv, false);
		ui.titleBackground = C<Image>("TitleBackground", ui.titleTransform);
		ui.titleText = Tx("TitleText", ui.titleTransform);
		ui.grabRotater = T("GrabRotater", cv);
		ui.blackOverlay = C<Image>("BlackOverlay", cv, false).transform;
		ui.stepTut = Cg("StepTut", cv).transform;
		ui.Hint = G("Hint", cv, false);

		// The step preview: one column of dots a step, the selector and the tutorial group's hint text.
		Transform sa = Cg("StepArea", cv).transform;
		GameObject sp = G("StepPreview", sa);
		sp.AddComponent<CanvasGroup>();
		PBStepPreview pv = g.blockPreview = sp.AddComponent<PBStepPreview>();
		pv.stepPrefab = p.step;
		// Step columns are 40 units apart.
		pv.distanceX = 40;
		GameObject ll = G("LeftLine", sp.transform);
		ll.AddComponent<CanvasGroup>();
		ll.AddComponent<Image>();
		pv.leftLine = (RectTransform)ll.transform;
		pv.rightLine = (RectTransform)Cg("RightLine", sp.transform).transform;
		C<Image>("Line", pv.rightLine);
		pv.selector = C<PBSelector>("Selector", sp.transform);
		pv.selector.selectorImage = C<Image>("SelectorImage", pv.selector.transform);
		pv.selector.hintImage = T("HintBar", pv.selector.transform);
		pv.seqBG = Cg("SeqBG", sa, false);
		pv.tutGroup = Cg("TutGroup", cv);
		pv.hintText = Tx("HintText", pv.tutGroup.transform);

		GameObject tl = G("Tutorial", cv, false);
		g.tutLayer = tl.AddComponent<BBlockTutorial>();
		g.tutLayer.pushFromRightHint = Tx("PushFromRight", tl.transform, "PUSH THE BLOCKS FROM THE RIGHT", false).gameObject;
		g.tutLayer.pushFromBottomHint = Tx("PushFromBottom", tl.transform, "NOW PUSH FROM BELOW", false).gameObject;
	}

	static void Story() {
		Common();
		Transform cv = Canvas();
		GameObject sg = G("Story", cv);
		PBStoryController s = sg.AddComponent<PBStoryController>();
		s.animator = sg.AddComponent<Animator>();
		s.anim = sg.AddComponent<Animation>();
		s.dialogPanel = Cg("DialogPanel", cv, false);
		Transform dp = s.dialogPanel.transform;
		s.dialogBackground = C<Image>("DialogBackground", dp);
		s.dialogText = Tx("DialogText", dp);
		s.nextIndicator = C<Image>("NextIndicator", dp, false);
		s.nextButton = Bt("StoryNext", dp, false);
		s.loadingText = Tx("Loading", cv);
	}

	static void Ship() {
		GameObject cg = G("Camera");
		cg.tag = "MainCamera";
		cg.transform.position = new Vector3(0, 0, -10);
		Camera cam = cg.AddComponent<Camera>();
		cam.orthographic = true;
		// An orthographic size of 6 shows 12 units top to bottom, the height of the 20 x 12 move
		// area the ship is given.
		cam.orthographicSize = 6;
		BoxCollider2D area = C<BoxCollider2D>("MoveArea");
		area.size = new Vector2(20, 12);
		ShipPlayerController s = C<ShipPlayerController>("Ship");
		s.gameObject.AddComponent<SpriteRenderer>();
		s.m_moveArea = area;
		s.m_speed = 4;
		s.m_rotationSpeed = 90;
		Pendulum pe = C<Pendulum>("Pendulum");
		pe.transform.position = new Vector3(0, 5, 0);
		pe.pivot = T("Pivot", pe.transform);
		// The bob hangs 3 below the pivot, and the pendulum itself sits 5 above the origin.
		C<SpriteRenderer>("Bob", pe.pivot).transform.localPosition = new Vector3(0, -3, 0);
	}
}
