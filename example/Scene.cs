// The host's scene: what the Unity scene and its prefabs hold, built in code with blank art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Builds the scene between Engine.beginScene and endScene.</summary>
public static class Scene {
	/// <summary>Chopper prices, by index in GameManager.choppers.</summary>
	public static readonly int[] prices = { 0, 50, 150 };
	/// <summary>
	/// Filled by guiController and cleared at its start, so a second build does not keep the panels
	/// of the first.
	/// </summary>
	static readonly List<UIPanel> panels = new List<UIPanel>();

	public static void build() {
		// This must come first: victims and choppers built below take Parts.explosion, and
		// mountains take Parts.victimPrefab.
		Parts.begin();
		gameManager();
		GUIController gui = guiController();
		GameObject cam = Build.obj("Main Camera");
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		GameEngine engine = Build.add<GameEngine>("GameEngine");
		engine.gameObject.AddComponent<AudioSource>();
		// Fills every empty AudioClip[] field on the engine with 4 blank clips, and every null
		// AudioClip with one.
		Build.clips(engine, 4);
		engine.guiController = gui;
		engine.cameraFollow = cam.AddComponent<CameraFollow>();
		engine.cameraMoving = cam.AddComponent<CameraMoving>();
		engine.inputHandlers = new InputHandler[] {
			engine.gameObject.AddComponent<KeysInputHandler>(), engine.gameObject.AddComponent<MouseInputHandler>(),
			engine.gameObject.AddComponent<GametelInputHandler>() };
		engine.multiplayerController = Build.add<GoogleServicesMultiplayerController>("Multiplayer");
		engine.androidMultiplayerLeaderboard = "board_race_wins";
		// This relies on guiController having already made mainMenuPanel and every other panel
		// field.
		Transform menu = gui.mainMenuPanel.transform;
		engine.mainMenuChopper = Build.obj("mainMenuChopper", menu, -3, 0).transform;
		engine.tapToPlay = Build.label("tapToPlay", menu, "TAP TO PLAY").gameObject;
		// adPanel is made outside guiController, so it is not in panels. It is dismissed here
		// right away instead.
		engine.adPanel = Build.add<UIPanel>("adPanel", gui.transform);
		Build.label("adLabel", engine.adPanel.transform, "TRY OUR SOCCER GAME");
		engine.adPanel.Dismiss();
		engine.levelsSelectHandler = levelMap(gui.levelsPanel);
		shop(gui.shopPanel);
	}

	/// <summary>
	/// Dismisses the GUI's panels once the scene has woken: an EZGUI scene holds them dismissed but loaded, and
	/// here Dismiss deactivates, so they wake with the scene first (the level map and shop need their Awake).
	/// </summary>
	public static void dismissPanels() {
		foreach (UIPanel p in panels) p.Dismiss();
	}

	static GameManager gameManager() {
		GameManager m = Build.add<GameManager>("GameManager");
		m.levels = ChapterLevels.build();
		m.endlessLevel = EndlessLevel.build();
		m.raceLevel = RaceLevel.build();
		// Prices come from the same array that shop uses for its circles, so both have three
		// entries. chopper2 has 2 lives and no boost.
		m.choppers = new GameObject[] {
			chopper("chopper0", prices[0], 1, false), chopper("chopper1", prices[1], 1, true), chopper("chopper2", prices[2], 2, false) };
		LightPanelObject light = Build.add<LightPanelObject>("light", m.choppers[2].transform);
		light.lightPanel = Build.add<UIPanel>("lightPanel", light.transform, 0, 0.6f);
		Build.label("lightLabel", light.lightPanel.transform, "VICTIM NEAR");
		// The light's panel starts inactive.
		light.lightPanel.gameObject.SetActive(false);
		m.choppers[2].GetComponent<Chopper>().lightObject = light;
		m.choppers[2].GetComponent<Chopper>().showLightDistance = 1.5f;
		m.multiplayerChoppers = new GameObject[] { chopper("raceRed", 0, 1, true), chopper("raceBlue", 0, 1, true) };
		// Only the second race chopper is set to blue. The first keeps its default colour.
		m.multiplayerChoppers[1].GetComponent<Chopper>().playerColor = PlayerColor.BLUE;
		m.landing = Build.prefab(Parts.landing(null, 0, 0).gameObject);
		m.products = new List<ProductToBuy> { product("remove_ads", 0, "REMOVE ADS"),
			product("money_100", 100, "100 COINS"), product("money_300", 300, "300 COINS"), product("money_1000", 1000, "1000 COINS") };
		AdmobNetwork admob = m.gameObject.AddComponent<AdmobNetwork>();
		admob.interstitialId = "admob_interstitial";
		m.networks = new AdvertisingNetwork[] { admob };
		// One id per AchievementId name, in declaration order. A member named X would give
		// "ach_x".
		m.achievementIds = Enum.GetNames(typeof(AchievementId)).Select(n => "ach_" + n.ToLower()).ToArray();
		m.inAppsKey = "store_key";
		return m;
	}

	static ProductToBuy product(string id, int value, string label) {
		return new ProductToBuy { id = id, value = value, label = label };
	}

	static GameObject chopper(string name, int price, int lives, bool boost) {
		Chopper c = Build.add<Chopper>(name);
		c.price = price;
		c.lives = lives;
		c.canHaveBoost = boost;
		c.gameObject.AddComponent<Rigidbody2D>();
		c.gameObject.AddComponent<AudioSource>();
		GameObject model = Build.obj("model", c.transform);
		Build.box(model, 0.8f, 0.5f);
		model.AddComponent<PackedSprite>();
		c.model = model.transform;
		c.rotorsScale = new RotorScale[] { Build.add<RotorScale>("rotor", model.transform, 0, 0.3f) };
		c.rotorsRotate = new RotateRotor[] { Build.add<RotateRotor>("tailRotor", model.transform, -0.4f, 0.1f) };
		c.boostSource = Build.add<AudioSource>("boostSound", c.transform);
		c.smokeEmitter = Build.add<ParticleSystem>("smoke", c.transform);
		// Both entries are the same shared explosion prefab.
		c.explosionPrefab = new GameObject[] { Parts.explosion, Parts.explosion };
		// This runs last, so it fills only the clip fields still null or empty after the
		// assignments above.
		Build.clips(c);
		return Build.prefab(c.gameObject);
	}

	/// <summary>
	/// An object per public field, named after it, under the panel whose name (less "Panel") begins its name;
	/// non-panels get a SpriteText of their name, GameObjects start hidden.
	/// </summary>
	static GUIController guiController() {
		GUIController gui = Build.add<GUIController>("GUI");
		panels.Clear();
		gui.gameObject.AddComponent<AudioSource>();
		FieldInfo[] fields = typeof(GUIController).GetFields();
		// OrderBy on a bool puts false first, so every UIPanel field is created before any other
		// field looks for its parent panel.
		foreach (FieldInfo f in fields.OrderBy(f => f.FieldType != typeof(UIPanel))) {
			Transform parent = gui.transform;
			int best = 0;
			foreach (FieldInfo p in fields.Where(p => p.FieldType == typeof(UIPanel) && p != f)) {
				// For example, shopPanel gives the prefix "shop", so a field named shopTitle goes
				// under the shop panel. When several prefixes match, the longest one wins.
				string prefix = p.Name.Replace("Panel", "");
				if (f.Name.StartsWith(prefix) && prefix.Length > best) {
					best = prefix.Length;
					parent = ((UIPanel)p.GetValue(gui)).transform;
				}
			}
			GameObject g = Build.obj(f.Name, parent);
			// GameObject fields and component fields other than SpriteText both get a SpriteText
			// holding the field name. That is why the tutorial panels below can call
			// GetComponent<SpriteText>.
			if (f.FieldType != typeof(UIPanel) && f.FieldType != typeof(SpriteText)) g.AddComponent<SpriteText>().Text = f.Name;
			// A GameObject field receives the object itself. Any other field receives a new
			// component of its own type on that object.
			f.SetValue(gui, f.FieldType == typeof(GameObject) ? (object)g : g.AddComponent(f.FieldType));
			if (f.FieldType == typeof(UIPanel)) panels.Add((UIPanel)f.GetValue(gui));
			// Only GameObject fields start hidden. The tutorial panels stay active until their
			// wiring below is done.
			g.SetActive(f.FieldType != typeof(GameObject));
		}
		TutorialPanel t = gui.tutorial;
		t.panel = t.gameObject.AddComponent<UIPanel>();
		t.GetComponent<SpriteText>().Text = "HOLD AN ARROW TO FLY UP THAT WAY, RELEASE TO FALL";
		t.leftHand = hand("leftHand", t.transform);
		t.rightHand = hand("rightHand", t.transform);
		t.movingObject = Build.add<PathMovingObject>("tutorialChopper", t.transform);
		// With automatic off, the tutorial chopper's path runs from (-1, -1) to (1, 1) relative to
		// the tutorial.
		t.movingObject.automatic = false;
		t.movingObject.path = new Transform[] { Build.obj("pathStart", t.transform, -1, -1).transform, Build.obj("pathEnd", t.transform, 1, 1).transform };
		t.gameObject.SetActive(false);
		BoostTutorialPanel b = gui.boostTutorial;
		b.panel = b.gameObject.AddComponent<UIPanel>();
		b.GetComponent<SpriteText>().Text = "HOLD BOTH ARROWS TO BOOST";
		b.leftHand = hand("leftHand", b.transform);
		b.rightHand = hand("rightHand", b.transform);
		b.boost = Build.label("boost", b.transform, "boost").gameObject.AddComponent<UIPanel>();
		b.gameObject.SetActive(false);
		return gui;
	}

	static TwoStateImage hand(string name, Transform parent) {
		TwoStateImage h = Build.add<TwoStateImage>(name, parent);
		h.enabledObject = Build.obj("down", h.transform);
		h.disabledObject = Build.obj("up", h.transform);
		return h;
	}

	static LevelsToSelect levelMap(UIPanel panel) {
		LevelsToSelect map = panel.gameObject.AddComponent<LevelsToSelect>();
		Transform t = map.scrolledObject = Build.obj("levelsMap", panel.transform).transform;
		// Three level positions are made, one for each level that ChapterLevels.build returns.
		map.sides = new Transform[] { Build.obj("levelsLeft", t, -1).transform, Build.obj("levelsRight", t, 1).transform };
		map.levelsPositions = new Transform[] {
			Build.obj("levelsPosition1", t, -0.6f, -1.2f).transform, Build.obj("levelsPosition2", t, 0.6f, -0.6f).transform,
			Build.obj("levelsPosition3", t, -0.6f, 0).transform };
		map.flyingObject = Build.add<MoveLocal>("levelsFlyingChopper", t);
		map.mapChopperParent = Build.add<MapChopper>("levelsMapChopper", map.flyingObject.transform).transform;
		SelectLevelButton b = Build.add<SelectLevelButton>("levelButton");
		b.gameObject.AddComponent<UIPanel>();
		b.button = b.gameObject.AddComponent<UIButton3D>();
		b.buttonLabel = Build.label("level", b.transform, "");
		b.unlockedObject = Build.obj("unlocked", b.transform);
		b.lockedObject = Build.label("locked", b.transform, "locked").gameObject;
		b.lockedObject.AddComponent<UIPanel>();
		b.stars = new TwoStateImage[3];
		for (int i = 0; i < 3; i++) {
			// The stars sit at x -0.2, 0 and 0.2, at y -0.3, under the unlocked object.
			TwoStateImage s = b.stars[i] = Build.add<TwoStateImage>("stars" + i, b.unlockedObject.transform, 0.2f * i - 0.2f, -0.3f);
			s.enabledObject = Build.label("star", s.transform, "star").gameObject;
			s.enabledObject.AddComponent<UIPanel>();
			// The star label starts inactive. noStar stays active.
			s.enabledObject.SetActive(false);
			s.disabledObject = Build.obj("noStar", s.transform);
		}
		// The button is built at the scene root and taken out as a prefab, so the map holds only
		// its prefab.
		map.singleButtonPrefab = Build.prefab(b.gameObject);
		return map;
	}

	static void shop(UIPanel panel) {
		ShopPanel shop = panel.gameObject.AddComponent<ShopPanel>();
		shop.scrolledObject = Build.obj("shopList", panel.transform, 0, -0.5f).transform;
		for (int i = 0; i < prices.Length; i++) {
			// One circle per price, at x = 2.5i - 2.5: -2.5, 0 and 2.5. For example, circle 1
			// reads "CHOPPER 1 $50".
			ChopperCircle c = Build.add<ChopperCircle>("chopperCircle" + i, shop.scrolledObject, 2.5f * i - 2.5f, 0);
			c.chopperIndex = i;
			c.circleActive = Build.label("circle", c.transform, "CHOPPER " + i + " $" + prices[i]).gameObject;
			c.circleDisabled = Build.label("locked", c.transform, "locked").gameObject;
		}
	}
}
