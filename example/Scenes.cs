// The host's part: the scenes the Unity player would read from its scene files, built in code and
// handed to the engine stand-in: 0 Logo, 1 Start (the menu and the managers that persist), 2..43
// the 42 missions (level n is scene n+1), 44 the test scene of EditorTestGame.
using System.Collections.Generic;
using System.Linq;
using DefendersOfShrine;
using LanleRex;
using UnityEngine;
using UnityEngine.UI;
using static Example.Ui;

namespace Example
{
    /// <summary>
    /// Builds each scene in code: objects, components, inspector references and button handlers. It
    /// uses the Ui helpers (Node, Img, Label, Btn, TextBtn, Panel). RegisterAll maps each scene
    /// index to its builder. The menu, the missions and the test scene share the manager, HUD and
    /// mission builders below.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The index right after the 42 mission scenes, which occupy 2 to 43.
        /// </summary>
        public const int TestScene = 44;

        /// <summary>Registers every scene and prefab with the engine stand-in.</summary>
        public static void RegisterAll()
        {
            // Prefabs are built first, so the scene builders can reference the Prefabs fields.
            Prefabs.Build();
            Host.RegisterScene(0, "Logo", Logo);
            Host.RegisterScene(1, "Start", Menu);
            for (int level = 1; level <= 42; level++)
            {
                // Each iteration gets its own copy. The lambda captures n, while a C# for loop
                // shares a single level variable across iterations; capturing level directly would
                // leave every mission seeing 43.
                int n = level;
                Host.RegisterScene(level + 1, "Level" + level, () => Mission(n));
            }
            Host.RegisterScene(TestScene, "EditorTest", TestGame);
        }

        /// <summary>
        /// Every scene builder except TestGame starts by making its own camera tagged MainCamera.
        /// </summary>
        static void MainCamera()
        {
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
        }

        // ------------------------------------------------------------------ 0 Logo
        static void Logo()
        {
            // Three images all coloured black. Only BlackPage starts active; the two logo images
            // are created inactive and handed to LOGO.
            MainCamera();
            var root = Node("Logo");
            var logo = Add<LOGO>(root);
            logo.blackPage = Img(root.transform, "BlackPage");
            logo.blackPage.color = Color.black;
            logo.marsLogo = Img(root.transform, "MarsLogo", false);
            logo.marsLogo.color = Color.black;
            logo.galbezaLogo = Img(root.transform, "GalbezaLogo", false);
            logo.galbezaLogo.color = Color.black;
        }

        // ------------------------------------------------------------------ managers that persist
        static void PersistentManagers(bool withGameController)
        {
            // Only the menu scene passes true. Its GameController gets the prefab's inspector
            // values through Prefabs.Setup, plus a SaveAndLoad on the same object.
            if (withGameController)
            {
                var gcObject = new GameObject("GameController");
                Prefabs.Setup(gcObject.AddComponent<GameController>());
                gcObject.AddComponent<SaveAndLoad>();
            }
            // The menu scene builds the whole manager set. TestGame builds its own subset with the
            // same helpers instead of calling this.
            CharacterManagerObject();
            SoundManagerObject();
            LoadingObject();
            new GameObject("AdvertisementVideo").AddComponent<AdvertisementVideo>();
            var net = new GameObject("NetworkManager");
            net.AddComponent<NetworkManager>();
            net.AddComponent<PhotonView>();
            new GameObject("PlayFabManager").AddComponent<PlayFabManager>();
            // skus and coinAmounts both have seven entries and are listed in the same order; the
            // last pair has an amount of 0.
            var psbg = new GameObject("PSBG").AddComponent<PSBG>();
            psbg.skus = new[] { "coins_800", "coins_2000", "coins_5000", "coins_12000", "coins_30000", "coins_80000", "online_infinity" };
            psbg.coinAmounts = new[] { 800, 2000, 5000, 12000, 30000, 80000, 0 };
            psbg.iabPublicKey = "IAB-PUBLIC-KEY";
        }

        static CharacterManager CharacterManagerObject()
        {
            var cm = new GameObject("CharacterManager").AddComponent<CharacterManager>();
            // The sprite counts match the rest of the game: 13 gun sprites as in the 13 gun cards,
            // 6 items as in the 6 item cards, and 7 faces for the 7 player prefabs.
            cm.gunShape = Enumerable.Range(0, 13).Select(i => Art.Sprite("gun" + i)).ToArray();
            cm.itemShape = Enumerable.Range(0, 6).Select(i => Art.Sprite("item" + i)).ToArray();
            cm.characterObject = Prefabs.players;
            cm.charactersFaces = Enumerable.Range(0, 7).Select(i => Art.Sprite("face" + i)).ToArray();
            return cm;
        }

        static void SoundManagerObject()
        {
            var go = new GameObject("SoundManager");
            // Two AudioSources sit on one object. The first one added becomes efxSource and the
            // second musicSource.
            var sm = go.AddComponent<SoundManager>();
            sm.efxSource = go.AddComponent<AudioSource>();
            sm.musicSource = go.AddComponent<AudioSource>();
            sm.buttonClick = Art.Clip("click"); sm.purchaseDone = Art.Clip("purchase"); sm.itemDone = Art.Clip("item");
            sm.gunBuyed = Art.Clip("gunBought"); sm.explosion = Art.Clip("explosion");
            sm.shot1 = Art.Clip("shot1"); sm.shot2 = Art.Clip("shot2"); sm.shot3 = Art.Clip("shot3");
            sm.mshot1 = Art.Clip("mshot1"); sm.mshot2 = Art.Clip("mshot2"); sm.mshot3 = Art.Clip("mshot3"); sm.mshot4 = Art.Clip("mshot4");
            sm.soundOnSprite = Art.Sprite("soundOn"); sm.soundOffSprite = Art.Sprite("soundOff");
        }

        static void LoadingObject()
        {
            var root = Node("Loading");
            var loading = Add<Loading>(root);
            // The loading panel starts inactive. Loading receives the panel, its progress text,
            // progress bar and tip label.
            var panel = Node("LoadingPanel", root.transform, false);
            loading.loadingObj = panel;
            loading.progressText = Label(panel.transform, "Progress");
            loading.loadingProgress = Img(panel.transform, "ProgressBar");
            loading.loadingText = Label(panel.transform, "Tip");
        }

        // ------------------------------------------------------------------ 1 Start (menu)
        static void Menu()
        {
            // The Start scene: the camera, then the persistent managers with a GameController,
            // then the whole menu under one Menu root. The StartSceneUIManager on that root
            // receives every panel, label and button it drives.
            MainCamera();
            PersistentManagers(true);
            var menuObject = Node("Menu");
            var ui = Add<StartSceneUIManager>(menuObject);
            var menu = menuObject.transform;
            // Each helper manager has its own root object. Its methods are wired to menu buttons
            // below.
            var shopManager = new GameObject("ShopManager").AddComponent<ShopManager>();
            var board = new GameObject("LeaderBoardManager").AddComponent<LeaderBoardManager>();
            var input = new GameObject("InputFieldManager").AddComponent<InputFieldManager>();
            var share = new GameObject("Share").AddComponent<Share>();
            var charge = new GameObject("ScrChargeManager").AddComponent<ScrChargeManager>();
            var rewards = new GameObject("Rewards");
            var daily = rewards.AddComponent<DailyRewards>();
            var timed = rewards.AddComponent<TimedRewards>();
            rewards.AddComponent<IntegrationDailyRewards>();
            rewards.AddComponent<IntegrationTimedRewards>();
            // Eight daily rewards. Days 2, 4 and 6 give items and the others give coins, with the
            // amount taken from dailyAmounts[d - 1]. For example, day 3 gives 40 coins and day 4
            // gives 10 items.
            daily.rewards = new List<Reward>();
            int[] dailyAmounts = { 20, 5, 40, 10, 60, 16, 100, 150 };
            for (int d = 1; d <= 8; d++)
                daily.rewards.Add(new Reward { unit = d == 2 || d == 4 || d == 6 ? "item" : "coin", reward = dailyAmounts[d - 1], sprite = Art.Sprite("day" + d) });
            // Three timed rewards. The start panel's Timed button always claims index 0.
            timed.rewards = new List<Reward> { new Reward { unit = "coin", reward = 10 }, new Reward { unit = "coin", reward = 25 }, new Reward { unit = "item", reward = 1 } };

            ui.uIMask = Art.Sprite("uiMask");
            ui.startAudio = Art.Clip("menuMusic");
            ui.displayText = Label(menu, "DisplayText", "", false);

            // start panel
            var start = Node("StartPanel", menu).transform;
            ui.startPanel = start.gameObject;
            // Each handler is a lambda that calls the manager, standing where the inspector's
            // OnClick list would be.
            TextBtn(start, "Play", "Play", () => ui.MapPanelCome());
            TextBtn(start, "Shop", "Shop", () => ui.GotoShopMenu());
            TextBtn(start, "Buy", "Buy", () => ui.BuyPanelCome());
            TextBtn(start, "Leaderboard", "Leaderboard", () => board.LeaderboardButtonClicked());
            ui.muteMusic = Btn(start, "Mute", () => ui.SetMuteInStart());
            TextBtn(start, "Share", "Share", () => share.GameShare());
            TextBtn(start, "Exit", "Exit", () => ui.ExitePanelDisplay());
            TextBtn(start, "SideLevels", "Side", () => ui.SideLevels());
            daily.claimButton = TextBtn(start, "DailyReward", "Daily", () => daily.ClaimPrize());
            daily.dayText = Label(start, "DailyDay");
            timed.claimButton = TextBtn(start, "TimedReward", "Timed", () => timed.ClaimReward(0));
            timed.timerText = Label(start, "TimedLeft");
            ui.xpToolsbar = Img(start, "XPBar");
            ui.xpLevel = Label(start, "XPLevel");
            ui.total_xp = Label(start, "TotalXP");

            // Each Build method adds its panel under Menu, inactive, and hands its parts to the
            // same ui object.
            BuildMap(menu, ui);
            BuildReady(menu, ui);
            BuildInventory(menu, ui, shopManager);
            BuildShop(menu, ui, shopManager);
            BuildBuy(menu, ui, shopManager);

            // sliding panels
            ui.infoPanel = Panel(menu, "InfoPanel");
            ui.infoPanelText = Label(ui.infoPanel, "InfoText");
            Btn(ui.infoPanel, "Close", () => ui.InfoPanelNotDisplay());
            ui.exitePanel = Panel(menu, "ExitPanel");
            Btn(ui.exitePanel, "Yes", () => ui.Exite());
            Btn(ui.exitePanel, "No", () => ui.ExitePanelGo());
            ui.requestPanelCharge = Panel(menu, "ChargePanel");
            Btn(ui.requestPanelCharge, "Coins", () => ui.FullTheChargeByCoin());
            ui.advertiseChargeBtn = Btn(ui.requestPanelCharge, "Video", () => ui.FulltheChargeByVideo());
            Btn(ui.requestPanelCharge, "Infinity", () => ui.InfinityTheCharge());
            Btn(ui.requestPanelCharge, "Close", () => ui.ChargeRequest_Go());
            charge.chargeText = Label(ui.requestPanelCharge, "Charge");
            ui.requestOnlinePanel = Panel(menu, "OnlinePanel");
            Btn(ui.requestOnlinePanel, "Accept", () => ui.OnlinePanelRequestAccepted());
            Btn(ui.requestOnlinePanel, "Close", () => ui.OnlinePanelRequestExite());
            ui.requestAdvertisePanel = Panel(menu, "AdPanel");
            Btn(ui.requestAdvertisePanel, "Accept", () => ui.AdvertisementPanelRequestAccept());
            Btn(ui.requestAdvertisePanel, "Close", () => ui.AdvertisementPanelRequestExite());
            ui.childModePanel = Panel(menu, "ChildModePanel");
            // The child mode answer is passed as 1 for yes and 0 for no.
            Btn(ui.childModePanel, "Yes", () => ui.SetChildMode(1));
            Btn(ui.childModePanel, "No", () => ui.SetChildMode(0));

            ui.registrationPanel = Panel(menu, "RegistrationPanel");
            // The two error labels are created hidden and handed over as transforms rather than
            // Text.
            ui.registerErrorText = Label(ui.registrationPanel, "Error", "!", false).transform;
            input.usernameText = Label(ui.registrationPanel, "Username");
            input.emailText = Label(ui.registrationPanel, "Email");
            Btn(ui.registrationPanel, "SignIn", () => input.SignIn());
            Btn(ui.registrationPanel, "GotoLogin", () => ui.GotoLogingPanel());
            Btn(ui.registrationPanel, "Close", () => ui.RegistrationPanel_Go());
            ui.experienceCountLeaderboard1 = Label(ui.registrationPanel, "XPCount");
            ui.experienceLevelLeaderboard1 = Label(ui.registrationPanel, "XPLevel");
            ui.loginPanel = Panel(menu, "LoginPanel");
            ui.loginErrorText = Label(ui.loginPanel, "Error", "!", false).transform;
            Btn(ui.loginPanel, "LogIn", () => input.LogIn());
            Btn(ui.loginPanel, "GotoRegister", () => ui.GotoRegisterPanel());
            Btn(ui.loginPanel, "Close", () => ui.LoginDisplay_Go());
            ui.experienceCountLeaderboard2 = Label(ui.loginPanel, "XPCount");
            ui.experienceLevelLeaderboard2 = Label(ui.loginPanel, "XPLevel");
            BuildLeaderboard(menu, ui, board);

            // The loading spinner and the XP warning start hidden.
            ui.loadingPanel = Node("LoadingSpinner", menu, false).transform;
            ui.loadingicon = Img(ui.loadingPanel, "Icon").transform;
            ui.warningPanelXP = Node("WarningXP", menu, false);
            Label(ui.warningPanelXP.transform, "Text");
        }

        /// <summary>
        /// The map has 14 chapter windows of 3 stage toggles each, 42 stages in all, one per
        /// mission. It also has one dot button per chapter, whose Shine marker ChapterManager
        /// receives.
        /// </summary>
        static void BuildMap(Transform menu, StartSceneUIManager ui)
        {
            var map = Node("MapPanel", menu, false).transform;
            ui.mapPanel = map.gameObject;
            var chaptersObject = Node("Chapters", map);
            chaptersObject.transform.localPosition = new Vector3(1952, 0, 0);
            var chapters = Add<ChapterManager>(chaptersObject);
            var dots = Node("Dots", map).transform;
            // circleShine and mapWindows are both indexed by the chapter number c.
            chapters.circleShine = new GameObject[14];
            ui.mapWindows = new Transform[14];
            // This list is shared by every stage toggle's listener. It is filled during the loop
            // and read only when a toggle changes, by which time it holds all 42.
            var stageToggles = new List<Toggle>();
            for (int c = 0; c < 14; c++)
            {
                var window = Node("Chapter" + c, chaptersObject.transform).transform;
                ((RectTransform)window).rect = new Rect(0, 0, 300, 400);
                ui.mapWindows[c] = window;
                var stages = Node("Stages", window).transform;
                for (int k = 0; k < 3; k++)
                {
                    var s = Node("Stage" + k, stages);
                    Img(s.transform, "Mark");
                    var toggle = Add<Toggle>(s);
                    // Stage toggles start locked, so the stage markers cannot be chosen from this
                    // builder's state alone.
                    toggle.interactable = false;
                    stageToggles.Add(toggle);
                    // Stage values run from 2 (chapter 0, stage 0) to 43 (chapter 13, stage 2),
                    // the same range as the mission scene indices. For example, chapter 4, stage 1
                    // gives 4*3 + 1 + 2 = 14, the scene registered as Level13.
                    int stage = c * 3 + k + 2;
                    toggle.onValueChanged.AddListener(on =>
                    {
                        // Switching one stage on turns every other stage off. Toggle raises their
                        // own listeners with false on that change, and those run only their
                        // ToggleMap line, so ChapterOrStage receives the new stage once.
                        if (on)
                        {
                            foreach (var other in stageToggles) if (other != toggle) other.isOn = false;
                            ui.ChapterOrStage(stage);
                        }
                        // Runs on every change, on or off, with the toggle's own transform.
                        ui.ToggleMap(toggle.transform);
                    });
                }
                Img(window, "Lock");
                var dot = Btn(dots, "Dot" + c);
                var shine = Node("Shine", dot.transform, false);
                chapters.circleShine[c] = shine;
                // Each dot passes its own Shine. shine is declared inside the loop body, so each
                // lambda keeps its own.
                dot.onClick.AddListener(() => chapters.ArrayEqualNumber(shine));
            }
            ui.selectMapButton = TextBtn(map, "Deploy", "Deploy", () => ui.DeployButtonClick()).transform;
            TextBtn(map, "Back", "Back", () => ui.BackToStartPanel());
            TextBtn(map, "Shop", "Shop", () => ui.GotoShopMenu());
            TextBtn(map, "Buy", "Buy", () => ui.BuyPanelCome());
            ui.mapDetails = Label(map, "MissionText");
            ui.congradulation = Label(map, "Congratulation", "", false);
        }

        /// <summary>
        /// One ready-panel slot: Frame, Icon, and Count with a Text. A SelectWindow of the given
        /// type sits on the slot itself.
        /// </summary>
        static Transform Slot(Transform parent, string name, SelectWindow.WindowType type)
        {
            var slot = Node(name, parent);
            Img(slot.transform, "Frame");
            Img(slot.transform, "Icon");
            var count = Node("Count", slot.transform);
            Label(count.transform, "Text");
            Add<SelectWindow>(slot).windowType = type;
            return slot.transform;
        }

        static void BuildReady(Transform menu, StartSceneUIManager ui)
        {
            var ready = Node("ReadyPanel", menu, false).transform;
            ui.readyToGoPanel = ready.gameObject;
            // ReadyPanel is a plain object that holds the two slot parents: 2 gun slots and 3 item
            // slots.
            ui.ready = new DefendersOfShrine.ReadyPanel();
            ui.ready.weaponPanel = Node("Weapons", ready).transform;
            for (int i = 0; i < 2; i++) Slot(ui.ready.weaponPanel, "Slot" + i, SelectWindow.WindowType.Gun);
            ui.ready.itemPanel = Node("Items", ready).transform;
            for (int i = 0; i < 3; i++) Slot(ui.ready.itemPanel, "Slot" + i, SelectWindow.WindowType.Item);
            ui.goToPlayButton = TextBtn(ready, "Go", "Go", () => ui.StartLoadingScene()).transform;
            TextBtn(ready, "Back", "Back", () => ui.MapPanelCome());
            // No listener is added to the Online button here.
            ui.connectionBtn = TextBtn(ready, "Online", "Online");
            TextBtn(ready, "Character", "Character", () => ui.GoToTheCharacterSection());
            ui.characterDetails = Label(ready, "CharacterDetails");
            ui.faceImage = Img(ready, "Face");
            ui.levelNumber = Label(ready, "LevelNumber");
        }

        /// <summary>A gun card: 0 Card (0 Clip, 1 Power, 2 Stars, 3 Name), 1 Lock, 2 Price, 3 Icon, 4 Upgrade (0 Label).</summary>
        static void GunEntry(Transform list, int i, bool inventory, StartSceneUIManager ui, ShopManager shop, Text[] clip, Text[] power, Text[] price)
        {
            var entry = Node("Gun" + i, list).transform;
            var card = Node("Card", entry);
            // In the inventory the card is a Toggle that calls GunSwitchToggle(i) on every change,
            // on or off. In the shop it is a Button that calls ChangeModel(i). i is a parameter
            // here, so each lambda keeps its own value.
            if (inventory) Add<Toggle>(card).onValueChanged.AddListener(_ => ui.GunSwitchToggle(i));
            else Add<Button>(card).onClick.AddListener(() => shop.ChangeModel(i));
            // clip, power and price are filled at index i, so callers pass arrays with at least 13
            // entries.
            clip[i] = Label(card.transform, "Clip");
            power[i] = Label(card.transform, "Power");
            var stars = Node("Stars", card.transform).transform;
            // Each gun card has three hidden Lit star images; character cards have four.
            for (int s = 0; s < 3; s++) Img(Node("Star" + s, stars).transform, "Lit", false);
            Label(card.transform, "Name");
            Img(entry, "Lock");
            price[i] = Label(entry, "Price");
            Img(entry, "Icon");
            TextBtn(entry, "Upgrade", "Buy", () => shop.BuyGun(i));
        }

        /// <summary>An item card: 0 Card (0 Icon, 1 Price, 2 Count), 1 Buy.</summary>
        static void ItemEntry(Transform list, int i, bool inventory, StartSceneUIManager ui, ShopManager shop, Text[] price)
        {
            var entry = Node("Item" + i, list).transform;
            var card = Node("Card", entry);
            // Only inventory item cards get a Toggle. Shop item cards have no control on the card,
            // only the Buy button under the entry.
            if (inventory) Add<Toggle>(card).onValueChanged.AddListener(_ => ui.ItemSwitchToggle(i));
            Img(card.transform, "Icon");
            price[i] = Label(card.transform, "Price");
            Label(card.transform, "Count");
            Btn(entry, "Buy", () => shop.BuyItem(i));
        }

        /// <summary>
        /// Creates Content and List under the panel and returns the List, where the entries go.
        /// </summary>
        static Transform List(Transform panel)
        {
            var content = Node("Content", panel);
            return Node("List", content.transform).transform;
        }

        /// <summary>The weapon list (13 guns) and the item list (6 items) that the shop and the inventory both hold.</summary>
        static (GameObject weapons, GameObject items) GunsAndItems(Transform panel, bool inventory, StartSceneUIManager ui, ShopManager shop, Text[] clip, Text[] power, Text[] price, Text[] itemPrice)
        {
            // In both the shop and the inventory, the weapon list starts shown and the item list
            // starts hidden.
            var weapons = Node("Weapons", panel);
            var wl = List(weapons.transform);
            for (int i = 0; i < 13; i++) GunEntry(wl, i, inventory, ui, shop, clip, power, price);
            var items = Node("Items", panel, false);
            var il = List(items.transform);
            for (int i = 0; i < 6; i++) ItemEntry(il, i, inventory, ui, shop, itemPrice);
            return (weapons, items);
        }

        /// <summary>
        /// The inventory gets its own copy of both lists. They fill the Select arrays, separate
        /// from the arrays the shop fills.
        /// </summary>
        static void BuildInventory(Transform menu, StartSceneUIManager ui, ShopManager shop)
        {
            var inv = Node("InventoryPanel", menu, false).transform;
            ui.inventoryPanel = inv.gameObject;
            ui.inventory = new InventoryPanel();
            ui.gunClipTextSelect = new Text[13]; ui.gunPowerTextSelect = new Text[13]; ui.gunPriceSelect = new Text[13]; ui.itemPriceSelect = new Text[6];
            (ui.inventory.weaponPanel, ui.inventory.itemPanel) = GunsAndItems(inv, true, ui, shop, ui.gunClipTextSelect, ui.gunPowerTextSelect, ui.gunPriceSelect, ui.itemPriceSelect);
            TextBtn(inv, "Back", "Back", () => ui.BackToReadyPanel());
        }

        static void BuildShop(Transform menu, StartSceneUIManager ui, ShopManager shop)
        {
            var panel = Node("ShopPanel", menu, false).transform;
            ui.shopPanel = panel.gameObject;
            ui.shop = new ShopPanel();
            ui.gunClipText = new Text[13]; ui.gunPowerText = new Text[13]; ui.gunPrice = new Text[13]; ui.itemPrice = new Text[6];
            (ui.shop.weaponPanel, ui.shop.itemPanel) = GunsAndItems(panel, false, ui, shop, ui.gunClipText, ui.gunPowerText, ui.gunPrice, ui.itemPrice);
            // The character tab starts hidden and holds seven cards, one per player prefab.
            var characters = Node("Characters", panel, false);
            ui.shop.characterPanel = characters;
            ui.characterPrice = new Text[7]; ui.characterHealth = new Text[7];
            var cl = List(characters.transform);
            for (int i = 0; i < 7; i++)
            {
                // A copy of i for the Select and Buy lambdas. Capturing the shared for-loop
                // variable would leave all of them seeing 7.
                int c = i;
                var entry = Node("Character" + i, cl).transform;
                var card = Node("Card", entry).transform;
                TextBtn(card, "Select", "Select", () => shop.CharacterSelected(c));
                ui.characterHealth[i] = Label(card, "Health");
                Label(card, "Power");
                Label(card, "Name");
                var stars = Node("Stars", card).transform;
                for (int s = 0; s < 4; s++) Img(Node("Star" + s, stars).transform, "Lit", false);
                Img(entry, "Unowned");
                TextBtn(entry, "Buy", "Buy", () => shop.BuyCharacter(c));
                var levelLock = Node("LevelLock", entry, false).transform;
                Label(levelLock, "Level");
                var pricePanel = Node("PricePanel", entry).transform;
                ui.characterPrice[i] = Label(pricePanel, "Price");
            }
            // Seven hidden preview models. Their PistolPose/Pistol/Gun and RiflePose/Gun paths
            // match those on the player prefabs; here the pistol pose is shown and the rifle pose
            // hidden.
            var models = Node("Models", Node("Preview", panel).transform).transform;
            for (int i = 0; i < 7; i++)
            {
                var model = Node("Model" + i, models, false).transform;
                Node("Face", model); Node("Body", model);
                var pistolPose = Node("PistolPose", model).transform;
                Add<SpriteRenderer>(Node("Gun", Node("Pistol", pistolPose).transform));
                var riflePose = Node("RiflePose", model, false).transform;
                Add<SpriteRenderer>(Node("Gun", riflePose));
            }
            TextBtn(panel, "WeaponsTab", "Weapons", () => ui.GoToWeaponMenu());
            TextBtn(panel, "ItemsTab", "Items", () => ui.GoToBoostMenu());
            TextBtn(panel, "CharactersTab", "Characters", () => ui.GoToCharacterMenu());
            TextBtn(panel, "Back", "Back", () => ui.GoToMap());
            shop.coinText = Label(panel, "Coins");
            shop.warningPanel = Node("Warning", panel, false);
            Label(shop.warningPanel.transform, "Text", "Not enough coins");
        }

        static void BuildBuy(Transform menu, StartSceneUIManager ui, ShopManager shop)
        {
            var panel = Node("BuyPanel", menu, false).transform;
            ui.buyPanel = panel.gameObject;
            var list = List(panel);
            Label(list, "Header");
            // Seven coin packs, the same count as the skus in PersistentManagers. Each price is
            // set only as label text.
            int[] prices = { 9000, 19000, 39000, 79000, 149000, 299000, 49000 };
            for (int k = 0; k < 7; k++)
            {
                // product is copied per iteration so each Buy lambda requests its own pack index,
                // 0 to 6.
                int product = k;
                var pack = Node("Pack" + k, list).transform;
                TextBtn(pack, "Buy", "Buy", () => shop.PurchasedRequest(product));
                Label(pack, "Price", prices[k].ToString());
                // Each pack's Offer part, with its final price and percent labels, starts hidden.
                var offer = Node("Offer", pack, false).transform;
                Label(offer, "FinalPrice");
                Label(offer, "Percent");
            }
            ui.advertiseShopBtn = TextBtn(panel, "Video", "Video", () => shop.ShowAdd());
            TextBtn(panel, "Back", "Back", () => ui.GoToMap());
            // The panel's Offer label starts hidden, with a Timer label under it.
            ui.offerText = Label(panel, "Offer", "Offer", false);
            Label(ui.offerText.transform, "Timer");
        }

        /// <summary>
        /// Creates n rows, each with an Image on the row and Avatar, Name, Score (Icon and Value)
        /// and Rank children. Returns them in creation order.
        /// </summary>
        static Transform[] Rows(Transform parent, int n)
        {
            var rows = new Transform[n];
            for (int i = 0; i < n; i++)
            {
                var row = Node("Row" + i, parent);
                Add<Image>(row);
                Img(row.transform, "Avatar");
                Label(row.transform, "Name");
                var score = Node("Score", row.transform).transform;
                Img(score, "Icon");
                Label(score, "Value");
                Label(row.transform, "Rank");
                rows[i] = row.transform;
            }
            return rows;
        }

        static void BuildLeaderboard(Transform menu, StartSceneUIManager ui, LeaderBoardManager board)
        {
            ui.leaderboardPanel = Panel(menu, "LeaderboardPanel");
            var p = ui.leaderboardPanel;
            board.starRecords = Node("Stars", p).gameObject;
            // Ten rows per board are handed to the manager as arrays. The five rows under each
            // Around parent are reached only through that parent object.
            board.recordsOfLeaderboard_Stars = Rows(board.starRecords.transform, 10);
            board.secondParent_Stars = Node("StarsAround", p, false);
            Rows(board.secondParent_Stars.transform, 5);
            board.neshanRecords = Node("Neshan", p, false).gameObject;
            board.recordsOfLeaderboard_Neshan = Rows(board.neshanRecords.transform, 10);
            board.secondParent_Neshan = Node("NeshanAround", p, false);
            Rows(board.secondParent_Neshan.transform, 5);
            board.starButton = Btn(p, "StarButton", () => board.SetLeaderBoard()).gameObject;
            board.neshanButton = Btn(p, "NeshanButton", () => board.SetLeaderBoardNeshan()).gameObject;
            board.titleText = Label(p, "Title");
            // The highlight colour, as RGBA bytes, that the leaderboard manager is given for
            // selected tiles.
            board.selectedColorTile = new Color32(255, 200, 0, 255);
            Btn(p, "Close", () => ui.LeaderboardDisplay_Go());
            ui.alarmLeaderboard = Label(p, "Alarm", "", false);
        }

        // ------------------------------------------------------------------ 2..43 missions
        /// <summary>The goal of level n, as the map describes it (StartSceneUIManager.SetTextMapInfo(n)).</summary>
        public static MISSION Goal(int level)
        {
            // The lists are checked in order but share no level, so each level has exactly one
            // goal. Any level not listed, such as 1 or 4, is KILLENEMIES.
            if (new[] { 11, 20, 30, 39 }.Contains(level)) return MISSION.KILLBOSS;
            if (new[] { 10, 19, 29, 42, 33 }.Contains(level)) return MISSION.PROTECTSHRINE;
            if (new[] { 9, 13, 6, 37, 32, 41, 25, 17 }.Contains(level)) return MISSION.PROTECTCIVILIAN;
            if (new[] { 3, 5, 12, 28, 34, 38 }.Contains(level)) return MISSION.SURVIVE;
            if (new[] { 2, 7, 15, 26 }.Contains(level)) return MISSION.REACHTARGET;
            return MISSION.KILLENEMIES;
        }

        /// <summary>
        /// Level n is scene n+1, and its goal comes from Goal(n).
        /// </summary>
        static void Mission(int level)
        {
            MissionContent(level, Goal(level));
        }

        /// <summary>
        /// Creates a bare transform at a local position. With a null parent it is a root object, so
        /// local and world position are the same.
        /// </summary>
        static Transform Pos(string name, Transform parent, float x, float y)
        {
            var t = new GameObject(name).transform;
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = new Vector3(x, y, 0);
            return t;
        }

        /// <summary>
        /// A scene prop with health. It gets the given tag, layer and world position, a solid 1.2
        /// by 1.2 box, and a HealthBar/Fill child without a sprite. Its ObjectProperty holds the
        /// health, the type, the coin prefab and the explosion sound.
        /// </summary>
        static GameObject Breakable(string name, string tag, int layer, float x, float y, int health, ObjectType type)
        {
            var go = new GameObject(name);
            go.tag = tag;
            go.layer = layer;
            go.transform.position = new Vector3(x, y, 0);
            var bar = new GameObject("HealthBar");
            bar.transform.SetParent(go.transform, false);
            new GameObject("Fill").transform.SetParent(bar.transform, false);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1.2f, 1.2f);
            var op = go.AddComponent<ObjectProperty>();
            op.healthBar = health;
            op.objectType = type;
            op.coin = Prefabs.coin;
            op.explosionSound = Art.Clip("explosion");
            go.AddComponent<PhotonView>();
            return go;
        }

        /// <summary>
        /// Shared by every mission and by the test scene. It wires MissionEnd, EnemySpawn, the item
        /// and particle managers, the bounds, the props and the HUD, with numbers scaled by level.
        /// </summary>
        static void MissionContent(int level, MISSION goal)
        {
            MainCamera();
            var missionObject = new GameObject("Mission");
            var mission = missionObject.AddComponent<MissionEnd>();
            missionObject.AddComponent<PhotonView>();
            mission.missionGoal = goal;
            // Integer division: level 10 needs 6 + 10/4 = 8 kills. Boss missions need 1.
            mission.killEnemyCount = goal == MISSION.KILLBOSS ? 1 : 6 + level / 4;
            // Level 10 gets 45 + 10 = 55 seconds. Boss missions get 120.
            mission.sec = goal == MISSION.KILLBOSS ? 120 : 45 + level;
            mission.civilian = Prefabs.civilian;
            mission.boss = Prefabs.boss;
            // The target is a root object at x = 30, inside the x range of -10 to 60 set for the
            // boundary below.
            mission.target = Pos("Target", null, 30, 0);

            var spawner = new GameObject("Spawner");
            var spawn = spawner.AddComponent<EnemySpawn>();
            // Three spawn points under Spawner, at (12, -1), (12, 1) and (16, 0).
            spawn.spawnPlace = new[] { Pos("Spawn0", spawner.transform, 12, -1).gameObject, Pos("Spawn1", spawner.transform, 12, 1).gameObject, Pos("Spawn2", spawner.transform, 16, 0).gameObject };
            spawn.dagger = new[] { Prefabs.dagger };
            spawn.gunner = new[] { Prefabs.gunner };
            spawn.boss = new[] { Prefabs.boss };
            spawn.spawnTimer = 4;
            // Integer division gives 1 for levels 1 to 14, 2 for levels 15 to 29, and 3 for levels
            // 30 to 42.
            spawn.spawnCountTime = 1 + level / 15;
            // KILLENEMIES spawns ten more enemies than the kill count; level 1 needs 6 kills and
            // spawns 16. Every other goal spawns 30.
            spawn.normalEnemyCount = goal == MISSION.KILLENEMIES ? mission.killEnemyCount + 10 : 30;
            // The spawner's boss count and boss percentage are zero. MissionEnd also receives the
            // boss prefab.
            spawn.bossEnemyCount = 0;
            spawn.bossPercent = 0;
            spawn.normalEnemyPercentage = 40;
            spawn.coinEnemyFactor = 2;
            spawn.coinBossFactor = 20;
            // Level 1 gives 85 health and level 42 gives 290.
            spawn.enemyHealth = 80 + 5 * level;
            // Level 1 gives 1.05 and level 42 gives 1 + 42*0.05 = 3.1.
            spawn.enemyDamageRateFactor = 1f + level * 0.05f;

            var items = new GameObject("SceneItems").AddComponent<SceneItemManager>();
            items.magazine = Prefabs.magazine; items.health = Prefabs.health; items.fullmagazine = Prefabs.fullMagazine;
            items.armor = Prefabs.armor; items.magnet = Prefabs.magnet;

            var particles = new GameObject("Particles").AddComponent<ParticleManager>();
            // Two named pools of ParticleSystem children under Particles: five Hits and three
            // Explosions.
            foreach (var (pool, n) in new[] { ("Hits", 5), ("Explosions", 3) })
            {
                var p = new GameObject(pool);
                p.transform.SetParent(particles.transform, false);
                for (int i = 0; i < n; i++)
                {
                    var e = new GameObject("Effect" + i);
                    e.transform.SetParent(p.transform, false);
                    e.AddComponent<ParticleSystem>();
                }
            }

            // The boundary corners are root transforms, spanning x from -10 to 60 and y from -4 to
            // 2. The HUD's UIManager receives this object.
            var boundary = new Boundary
            {
                x1 = Pos("BoundaryX1", null, -10, 0), x2 = Pos("BoundaryX2", null, 60, 0),
                y1 = Pos("BoundaryY1", null, 0, -4), y2 = Pos("BoundaryY2", null, 0, 2)
            };

            // Shrine missions get only the Shrine: 400 health on layer 0, where the Shootable
            // layer is not used. Other goals get a crate and a barrel on Shootable, plus a boss
            // lair on boss missions.
            if (goal == MISSION.PROTECTSHRINE)
            {
                Breakable("Shrine", "SmallObject", 0, -8, -1, 400, ObjectType.NORMAL);
            }
            else
            {
                Breakable("Crate", "SmallObject", Prefabs.Shootable, 5, -2, 60, ObjectType.NORMAL);
                Breakable("Barrel", "BigObject", Prefabs.Shootable, 8, 1, 100, ObjectType.NORMAL);
                if (goal == MISSION.KILLBOSS) Breakable("BossLair", "BigObject", Prefabs.Shootable, 10, -1, 80, ObjectType.BOSSLAIR);
            }

            Hud(mission, boundary);
        }

        static void Hud(MissionEnd mission, Boundary boundary)
        {
            // The HUD root carries UIManager. Every counter, button and panel below is created
            // under it and wired to UIManager, MissionEnd or a component of its own.
            var hudObject = Node("HUD");
            var hud = hudObject.transform;
            var ui = Add<UIManager>(hudObject);
            ui.boundary = boundary;
            // Starts as an empty list; the ItemFeatures made for the three item slots below are
            // not added to it here.
            ui.itemFeatures = new List<ItemFeatures>();

            var coinsObject = Node("Coins", hud);
            Img(coinsObject.transform, "Icon");
            Label(coinsObject.transform, "Count", "0");
            // CoinUI gets the coin prefab. Both the coin count and the courage count labels start
            // at "0".
            Add<CoinUI>(coinsObject).coin = Prefabs.coin;
            Label(hud, "courage-count", "0");
            var networkCourage = Node("network-courage-parent", hud).transform;
            // The partner's courage display starts hidden.
            Label(Node("PartnerCourage", networkCourage, false).transform, "Text", "0");

            var popups = Node("ExpPopups", hud);
            Add<EXPManager>(popups);
            // Five hidden popup labels, each with its own ExpAction, under one EXPManager.
            for (int i = 0; i < 5; i++)
            {
                var pop = Label(popups.transform, "Popup" + i, "", false);
                Add<ExpAction>(pop.gameObject);
            }

            var timers = Node("ItemTimers", hud);
            var itemTime = Add<ItemTime>(timers);
            itemTime.uiMask = Art.Sprite("uiMask");
            // Both item icons start with the uiMask sprite, which ItemTime also holds.
            itemTime.item1 = Img(timers.transform, "Item1"); itemTime.item1.sprite = itemTime.uiMask;
            itemTime.item2 = Img(timers.transform, "Item2"); itemTime.item2.sprite = itemTime.uiMask;
            itemTime.itemTime1 = Img(timers.transform, "Timer1");
            itemTime.itemTime2 = Img(timers.transform, "Timer2");

            mission.targetText = Label(hud, "Target");
            mission.finishText = Label(hud, "Finish");
            // The finish text starts fully transparent; Program.Describe then shows alpha=0 for
            // it.
            mission.finishText.color = new Color(1, 1, 1, 0);
            // PlayerInput sits on its own Input root object and is handed to MissionEnd as
            // playerMove.
            mission.playerMove = Add<PlayerInput>(Node("Input"));

            ui.magazine = Label(hud, "Magazine");
            ui.gunShape = Img(hud, "GunIcon");
            TextBtn(hud, "ChangeGun", "Change", () => ui.ChangeGun());
            ui.direction = Node("Direction", hud, false);
            // No click handler is added to Attack or Shoot. The press and release commands act on
            // them by path, for example "press HUD/Shoot".
            ui.attackButton = Btn(hud, "Attack");
            ui.shootButton = Btn(hud, "Shoot");
            ui.healthAmountText = Label(hud, "HealthText");
            ui.healthSlider = Img(Node("HealthBar", hud).transform, "Fill");
            var itemMenu = Node("Items", hud).transform;
            ui.itemMenu = itemMenu;
            // Three item slots. Each has an Image, an ItemFeatures, a Count label and a Buy button
            // that calls that slot's own ItemBuyButton.
            for (int i = 0; i < 3; i++)
            {
                var slot = Node("Item" + i, itemMenu);
                Add<Image>(slot);
                var features = Add<ItemFeatures>(slot);
                Label(slot.transform, "Count");
                Btn(slot.transform, "Buy", () => features.ItemBuyButton(), false);
            }
            ui.infoText = Label(hud, "Info", "", false);
            ui.bloodyPage = Img(hud, "BloodyPage");
            // The bloody page is red with alpha 0, so it starts invisible.
            ui.bloodyPage.color = new Color(1, 0, 0, 0);
            TextBtn(hud, "Pause", "Pause", () => ui.PausePanelCome());

            ui.pausePanel = Panel(hud, "PausePanel");
            // Resume and Restart are each given the panel they were pressed from. The game-over
            // panel's Restart passes over in the same way.
            Btn(ui.pausePanel, "Resume", () => ui.Resume(ui.pausePanel));
            Btn(ui.pausePanel, "Restart", () => ui.Restart(ui.pausePanel));
            Btn(ui.pausePanel, "Menu", () => ui.GoToMenu());
            ui.muteMusic = Btn(ui.pausePanel, "Mute", () => ui.Mute());

            var over = Panel(hud, "GameOverPanel");
            ui.gameOverPanel = over;
            ui.totalCoinText = Label(over, "TotalCoins");
            ui.expPoint = Label(over, "XP");
            ui.levelUpProgress = Img(over, "LevelBar");
            var network = Node("Network", over).transform;
            Node("Me", network);
            var partner = Node("Partner", network).transform;
            Node("Name", partner); Node("Icon", partner);
            Label(Node("PartnerScore", partner, false).transform, "Text");
            ui.levelUpCounter = Label(over, "Level");
            TextBtn(over, "NextLevel", "Next", () => ui.NextLevel());
            TextBtn(over, "Menu", "Menu", () => ui.GoToMenu());
            TextBtn(over, "Restart", "Restart", () => ui.Restart(over));
            // DoubleCoin, the two save-me buttons, and the Skip and Accept buttons of the retry
            // and offer panels are created without listeners.
            ui.doubleCoinBtn = TextBtn(over, "DoubleCoin", "x2");

            var save = Panel(hud, "SaveMePanel");
            ui.saveMePanel = save;
            ui.savemeCoinBtn = TextBtn(save, "CoinButton", "Coins");
            ui.savemeVideoBtn = TextBtn(save, "VideoButton", "Video");
            ui.savemeCoinCost = Label(save, "Cost");
            Label(Node("Counter", save).transform, "Text", "0");

            var retry = Panel(hud, "RetryPanel");
            ui.requestRetry = retry;
            Label(retry, "Text");
            var hero = Node("Hero", retry).transform;
            Img(hero, "Frame"); Img(hero, "Face");
            Label(retry, "Price", "35");
            Btn(retry, "Skip");
            Btn(retry, "Accept");

            var offer = Panel(hud, "OfferPanel");
            ui.offerRequest = offer;
            Label(offer, "Title");
            var offered = Node("Offer", offer).transform;
            Img(offered, "Frame"); Label(offered, "Description"); Img(offered, "Icon");
            Btn(offer, "Skip");
            Btn(offer, "Accept");
        }

        // ------------------------------------------------------------------ 44 the test scene
        static void TestGame()
        {
            // A mission scene for EditorTestGame without the menu. It builds its own
            // CharacterManager with player prefab 1 chosen, and an EditorTestGame given the
            // GameController prefab. It adds the save, sound, loading, ad and network objects
            // itself, with no GameController object in the scene.
            var cm = CharacterManagerObject();
            cm.playerObject = Prefabs.players[1];
            var test = new GameObject("EditorTestGame").AddComponent<EditorTestGame>();
            test.gameController = Prefabs.gameController;
            test.cSprite = Art.Sprite("gun1");
            test.healthSprite = Art.Sprite("item1");
            new GameObject("SaveAndLoad").AddComponent<SaveAndLoad>();
            SoundManagerObject();
            LoadingObject();
            new GameObject("AdvertisementVideo").AddComponent<AdvertisementVideo>();
            var net = new GameObject("NetworkManager");
            net.AddComponent<NetworkManager>();
            net.AddComponent<PhotonView>();
            // Level 1 numbers: 6 kills, 46 seconds, and 16 spawned enemies with 85 health each.
            MissionContent(1, MISSION.KILLENEMIES);
        }
    }
}
