// The host's part: builds in code the two scenes the Unity editor had made for the game (its
// objects, components, inspector values, button wiring and animation events). Scene 0 is the
// loader; scene 1 is the game. Nothing here plays the game: the scripts in src/ do.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>A window or panel as `screen` sees it: on show while Shown() is true.</summary>
        public class Window
        {
            /// <summary>
            /// Printed as the window's label by the screen command, and quoted in the reason a
            /// click is refused when this window is hidden.
            /// </summary>
            public string Name;
            /// <summary>
            /// The object that WindowOf in Session matches by reference. Pressability walks up a
            /// button's parents and compares each one with Root, so a Window registered on an
            /// object gates every button beneath it.
            /// </summary>
            public GameObject Root;
            /// <summary>
            /// Evaluated again on every query and never cached, so it always reflects the current
            /// Animator bool or active flag that its closure reads.
            /// </summary>
            public Func<bool> Shown;
            /// <summary>
            /// False keeps the window out of the screen listing, yet its Shown still decides
            /// whether the buttons under it can be pressed. HUD and DeleteBuilding use this.
            /// </summary>
            public bool Print = true;
        }

        // What the last built scene registered for `screen` and `click`.
        public static readonly List<Window> Windows = new List<Window>();
        /// <summary>
        /// Images whose fillAmount the screen prints as a percentage. Img adds to this set only for
        /// Kind.Fill, and Contents checks membership by reference.
        /// </summary>
        public static readonly HashSet<Image> Fills = new HashSet<Image>();
        /// <summary>
        /// Images whose sprite name the screen prints, or "none" when the sprite is null. Img adds
        /// to this set only for Kind.Icon.
        /// </summary>
        public static readonly HashSet<Image> Icons = new HashSet<Image>();
        /// <summary>
        /// Read directly by Session.Screen for the resources, population and popularity lines. It
        /// is null after Reset until BuildGame sets it.
        /// </summary>
        public static ResourcesPanel Bar;
        /// <summary>
        /// Read by Session.Screen for the tutorial line. BuildLoader leaves it null.
        /// </summary>
        public static TutorialMessage Tutorial;

        /// <summary>
        /// The order gives the index shared by the material sprites and the label arrays built from
        /// these names, five entries each.
        /// </summary>
        public static readonly string[] MaterialNames = { "Grain", "Water", "Paper", "Ink", "Marble" };
        /// <summary>
        /// Five goods names, matched index by index to the five residence sliders and to the goods
        /// sprites and labels.
        /// </summary>
        public static readonly string[] GoodsNames = { "Food", "Drink", "Faith", "Education", "Culture" };

        /// <summary>
        /// Cache for the embedded resource text. It is filled on first use and kept for the life of
        /// the process, across scene builds.
        /// </summary>
        static string languages;
        static string Languages
        {
            get
            {
                // Once read, later BuildGame calls reuse the cached string and never reopen the
                // resource.
                if (languages != null) return languages;
                // If no resource has this name, GetManifestResourceStream returns null and the
                // StreamReader constructor throws ArgumentNullException, so the build fails here.
                using (var s = typeof(Scenes).Assembly.GetManifestResourceStream("Languages.xml"))
                using (var r = new StreamReader(s)) return languages = r.ReadToEnd();
            }
        }

        /// <summary>
        /// Each build starts from empty registries. Without this, a rebuilt game scene would keep
        /// the previous scene's windows and images in the lists, so duplicate names would print and
        /// stale roots would gate buttons.
        /// </summary>
        static void Reset()
        {
            // Clears the registries that Session reads to list windows, fills and icons.
            Windows.Clear(); Fills.Clear(); Icons.Clear();
            Bar = null; Tutorial = null;
        }

        // ---- helpers: the repeated structures of the editor's scenes ----

        static Color Rgb(float r, float g, float b) => new Color(r, g, b, 1f);

        /// <summary>
        /// A plain GameObject for managers and world objects. Its position is local to the parent,
        /// or to the world when parent is null.
        /// </summary>
        static GameObject Go(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            var g = new GameObject(name);
            // Passing false for worldPositionStays keeps the transform relative to the parent, so
            // the localPosition set next lands where the inspector values put it.
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        /// <summary>
        /// A UI object that has a RectTransform from creation but no position. Layout is not
        /// modelled, so only the hierarchy matters.
        /// </summary>
        static GameObject Ui(string name, Transform parent)
        {
            var g = new GameObject(name, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>A UI label; with a STRING_ key it carries a LanguageSetter.</summary>
        static Text Label(Transform parent, string name, string key = null, string text = "")
        {
            // The Text starts with the given text, which defaults to the empty string.
            var t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            // Only a non-null key attaches a LanguageSetter. Plain labels such as "Yellow" or
            // "FPS" get none and keep whatever text the scripts write.
            if (key != null) t.gameObject.AddComponent<LanguageSetter>().DesiredString = key;
            return t;
        }

        /// <summary>
        /// Chooses which registry, if any, an Img joins. That choice decides whether the screen
        /// prints its fill, its sprite name, or nothing.
        /// </summary>
        enum Kind { Plain, Fill, Icon }

        /// <summary>
        /// Each image gets a fresh Sprite named after the sprite argument, or after the object name
        /// when none is given. For example, Img(rp, "Star1", Kind.Icon, "star") prints as
        /// Star1=star until the scripts swap the sprite.
        /// </summary>
        static Image Img(Transform parent, string name, Kind kind = Kind.Plain, string sprite = null)
        {
            var i = Ui(name, parent).AddComponent<Image>();
            // The sprite's name is all the icon output shows. Without a sprite argument, an icon
            // therefore prints its own object name.
            i.sprite = new Sprite { name = sprite ?? name };
            // Fills start empty. The popularity bar sets its own fill to 1 afterwards.
            if (kind == Kind.Fill) { Fills.Add(i); i.fillAmount = 0f; }
            if (kind == Kind.Icon) Icons.Add(i);
            return i;
        }

        /// <summary>
        /// One new Sprite per name, in the same order as the array. The panels can then index
        /// sprites by the same number as MaterialNames or GoodsNames.
        /// </summary>
        static Sprite[] Sprites(string[] names)
        {
            // An empty names array yields an empty sprite array.
            var s = new Sprite[names.Length];
            for (int i = 0; i < s.Length; i++) s[i] = new Sprite { name = names[i] };
            return s;
        }

        /// <summary>
        /// None gives a bare button. Actions adds ButtonActions with BlockWhenPaused false, and
        /// BlockedWhenPaused sets it true.
        /// </summary>
        enum Act { None, Actions, BlockedWhenPaused }

        /// <summary>
        /// A button: Image, Button, its label child (a STRING_ key gets a LanguageSetter, other text is
        /// plain), and, with ButtonActions, an Animator and Pressed wired after the clicks.
        /// </summary>
        static Button Btn(Transform parent, string name, string label, Act act, params Action[] clicks)
        {
            // The button object is also the root that a later Register call may use, as the
            // DeleteBuilding button does.
            var g = Ui(name, parent);
            // The Image is the button's graphic. Build and the category buttons later read it with
            // GetComponent<Image>().
            g.AddComponent<Image>();
            var b = g.AddComponent<Button>();
            // Buttons start interactable, so pressability depends only on active state,
            // CanvasGroups and windows.
            b.interactable = true;
            // Listeners run in the order given. Each category button therefore calls SetCategory,
            // then SetSelected, then SetSelectionButtons.
            foreach (var c in clicks) b.onClick.AddListener(c);
            if (act != Act.None)
            {
                // The Animator is added before ButtonActions so the two share the button object.
                g.AddComponent<Animator>();
                var ba = g.AddComponent<ButtonActions>();
                ba.BlockWhenPaused = act == Act.BlockedWhenPaused;
                // Registered after the clicks, so Pressed runs last on every press.
                b.onClick.AddListener(() => ba.Pressed());
            }
            // A null label adds no child. A "STRING_" key becomes a LanguageSetter with empty
            // text, and anything else is literal text with no setter: "<" gives a child
            // "PreviousLabel" reading "<".
            if (label != null)
                Label(g.transform, name + "Label", label.StartsWith("STRING_") ? label : null, label.StartsWith("STRING_") ? "" : label);
            return b;
        }

        /// <summary>A window: a UI object with its Animator, on show while the Animator's bool is set.</summary>
        static Animator Win(string name, Transform parent, string flag = "Show")
        {
            // The window root, and the object that panel components are added to by callers.
            var g = Ui(name, parent);
            var a = g.AddComponent<Animator>();
            // The closure reads the bool by name on each query. A flag the controller never sets
            // reads false, so the window stays hidden.
            Register(name, g, () => a.GetBool(flag));
            return a;
        }

        /// <summary>
        /// Appends without checking for duplicates. WindowOf returns the first entry with a
        /// matching root, so registration order decides which one wins.
        /// </summary>
        static void Register(string name, GameObject root, Func<bool> shown, bool print = true) =>
            Windows.Add(new Window { Name = name, Root = root, Shown = shown, Print = print });

        // ---- scene 0: the loader ----

        public static void BuildLoader()
        {
            // Clears every registry, which leaves Bar and Tutorial null, so in the loader scene
            // the screen command reports only the scene.
            Reset();
            var canvas = Ui("Canvas", null);
            // The StageLoader sits on its own root object, apart from the canvas.
            var loader = Go("StageLoader", null).AddComponent<StageLoader>();
            loader.GearFadeDuration = 2f;
            // The gear is a plain image, so the screen never prints it.
            loader.GearProgress = Img(canvas.transform, "Gear");
        }

        // ---- scene 1: the game ----

        public static void BuildGame()
        {
            // Starts from empty registries so that only this scene's windows and images are
            // listed.
            Reset();
            var managers = Go("Managers", null);
            // Every manager becomes a child of Managers at the local origin.
            Func<string, GameObject> M = n => Go(n, managers.transform);

            var gm = M("GameManager").AddComponent<GameManager>();
            var world = M("WorldManager").AddComponent<WorldManager>();
            var res = M("ResourcesManager").AddComponent<ResourcesManager>();
            res.TimeToProcessTaxes = 60;
            res.PositiveValueColor = Rgb(0.2f, 0.8f, 0.2f);
            res.NegativeValueColor = Rgb(0.9f, 0.2f, 0.2f);
            var citizens = M("CitizenManager").AddComponent<CitizenManager>();
            M("ProductionManager").AddComponent<ProductionManager>();
            M("StructuresManager").AddComponent<StructuresManager>();
            M("NatureManager").AddComponent<NatureManager>();
            var popularity = M("PopularityManager").AddComponent<PopularityManager>();
            M("UniqueIDSystem").AddComponent<UniqueIDSystem>();

            var sfxGo = M("SoundEffectsManager");
            var sfx = sfxGo.AddComponent<SoundEffectsManager>();
            sfxGo.AddComponent<AudioSource>();
            sfx.MusicSource = Go("Music", sfxGo.transform).AddComponent<AudioSource>();
            // One placeholder clip per AudioClipName member, named after it. Enum.GetNames returns
            // names in value order, so index i of AudioClips carries the i-th name.
            var clipNames = Enum.GetNames(typeof(AudioClipName));
            sfx.AudioClips = new AudioClip[clipNames.Length];
            for (int i = 0; i < clipNames.Length; i++) sfx.AudioClips[i] = new AudioClip { name = clipNames[i] };

            var lang = M("LanguageLoader").AddComponent<LanguageLoader>();
            // The whole embedded XML text becomes the loader's string file.
            lang.StringFiles = new TextAsset(Languages);
            lang.LanguageDetection = true;
            lang.CurrentLanguage = Language.English;

            var data = M("PlayerDataManager").AddComponent<PlayerDataManager>();
            // Touch input starts blocked.
            M("TouchControls").AddComponent<TouchControls>().BlockInput = true;
            M("Pathfinder").AddComponent<Pathfinder>();
            // The build menu carries the BuilderManager: its show clip ends in PreparePreviewBuildings.
            var canvas = Ui("Canvas", null).transform;
            // The StructuresSelectionMenu counts as shown while the "InBuildMode" bool is set.
            var menuAnimator = Win("StructuresSelectionMenu", canvas, "InBuildMode");
            menuAnimator.AddEvent("InBuildMode", "PreparePreviewBuildings", 0.3f);
            // Unity delivers animation events to components on the Animator's own GameObject, so
            // BuilderManager has to sit here to receive the event.
            var builderManager = menuAnimator.gameObject.AddComponent<BuilderManager>();
            var poolOfBuildings = M("PoolOfBuildings").AddComponent<PoolOfBuildings>();
            var workers = M("WorkerManager").AddComponent<WorkerManager>();
            var tutorial = M("TutorialSystem").AddComponent<TutorialSystem>();
            tutorial.ShowTutorial = true;
            // Eight entries. "0" + (i + 1) gives the keys STRING_TUTORIAL_01 through
            // STRING_TUTORIAL_08, each with a blank sprite.
            tutorial.TutorialsData = new Tutorial[8];
            for (int i = 0; i < 8; i++)
                tutorial.TutorialsData[i] = new Tutorial { Image = new Sprite(), Description = "STRING_TUTORIAL_0" + (i + 1) };
            Go("EventSystem", null).AddComponent<EventSystem>();

            // w supplies the Builder and CameraMovement that the interface below is wired to.
            var w = BuildWorld(world, res, citizens, builderManager, poolOfBuildings);

            // ---- the interface ----
            Animator intro = null;
            // These locals are declared as null up front so that earlier closures, such as the
            // HUD's Shown and the options button, can reach objects created further down. The
            // closures read them only when called.
            ResourcesWindow resourcesWindow = null;
            OptionsMenu options = null;

            var hud = Ui("HUD", canvas);
            // The HUD counts as shown only after the intro's "Play" bool is set, which gates the
            // options, build, resources and delete buttons. Print is false, so it never gets a
            // window line of its own.
            Register("HUD", hud, () => intro.GetBool("Play"), false);
            // Stored both locally and in Bar for the screen command.
            var bar = Bar = Ui("ResourcesBar", hud.transform).AddComponent<ResourcesPanel>();
            bar.YellowText = Label(bar.transform, "Yellow");
            bar.YellowAnimator = bar.YellowText.gameObject.AddComponent<Animator>();
            bar.GreenText = Label(bar.transform, "Green");
            bar.GreenAnimator = bar.GreenText.gameObject.AddComponent<Animator>();
            // The object named "Grey" holds BlueText. The screen prints the three texts in Yellow,
            // Green, Blue order.
            bar.BlueText = Label(bar.transform, "Grey");
            bar.BlueAnimator = bar.BlueText.gameObject.AddComponent<Animator>();
            Label(bar.transform, "PopulationTitle", "STRING_POPULATION");
            bar.PopulationText = Label(bar.transform, "Population");
            Label(bar.transform, "PopularityTitle", "STRING_POPULARITY");
            bar.PopularitySlider = Img(bar.transform, "Popularity", Kind.Fill);
            // Overrides the zero fill that Img gives every Kind.Fill image.
            bar.PopularitySlider.fillAmount = 1f;
            popularity.PopularityBar = bar.PopularitySlider;
            // The same ResourcesPanel instance is shared by the ResourcesManager and the
            // CitizenManager.
            res.ResourcesPanel = bar;
            citizens.PopulationPanel = bar;
            var fps = Label(hud.transform, "FPS");
            // The screen prints this text only while the HUD, its parent, is a shown window.
            fps.gameObject.AddComponent<HudFPS>().Text = fps;

            // Has no label argument. Its OptionsIcon child is the icon that OptionsMenu scales.
            var optionsButton = Btn(hud.transform, "Options", null, Act.Actions, () => options.ShowPanel());
            var optionsIcon = Img(optionsButton.transform, "OptionsIcon");
            ButtonBuild buttonBuild = null;
            // The listener reads buttonBuild when clicked, so assigning it on the next line is
            // early enough.
            var build = Btn(hud.transform, "Build", "STRING_BUILD", Act.BlockedWhenPaused, () => buttonBuild.Select());
            buttonBuild = build.gameObject.AddComponent<ButtonBuild>();
            buttonBuild.ButtonImage = build.GetComponent<Image>();
            buttonBuild.SelectedColor = Rgb(1f, 0.8f, 0.3f);
            buttonBuild.UnselectedColor = Color.white;
            var group = build.gameObject.AddComponent<CanvasGroup>();   // hidden in tap mode, the default
            // With interactable false, clicking Build is refused and the CanvasGroup is named as
            // the reason.
            group.alpha = 0f; group.interactable = false; group.blocksRaycasts = false;
            var resourcesButton = Btn(hud.transform, "Resources", "STRING_RESOURCES", Act.BlockedWhenPaused, () => resourcesWindow.OpenPanel());
            DeleteBuildingButton delete = null;
            var deleteButton = Btn(hud.transform, "DeleteBuilding", "STRING_DELETE", Act.BlockedWhenPaused, () => delete.DeleteBuilding());
            // The listener added at creation resolves delete at click time.
            delete = deleteButton.gameObject.AddComponent<DeleteBuildingButton>();
            var deleteAnimator = deleteButton.GetComponent<Animator>();
            // The DeleteBuilding button is also its own window root, so it can be pressed only
            // while its Animator's "Show" bool is set.
            Register("DeleteBuilding", deleteButton.gameObject, () => deleteAnimator.GetBool("Show"), false);

            // Build mode: the categories and the building panel.
            var menu = menuAnimator.gameObject.AddComponent<StructuresSelectionMenu>();
            // Shares the menu's Animator as ButtonsAnimator.
            var select = menuAnimator.gameObject.AddComponent<SelectButtonsLogic>();
            select.ButtonsAnimator = menuAnimator;
            select.SelectedButtonColor = Rgb(1f, 0.8f, 0.3f);
            select.UnselectButtonColor = Color.white;
            string[] categories = { "Residences", "Producers", "Factories", "Extractors" };
            menu.SelectionButtons = new RectTransform[4];
            select.Buttons = new Image[4];
            // Index order follows the categories array: 0 Residences up to 3 Extractors.
            for (int i = 0; i < 4; i++)
            {
                // A copy for each iteration. The lambdas capture c, whereas capturing the loop
                // variable i would give every button the value 4 after the loop ends.
                int c = i;
                var b = Btn(menu.transform, categories[i], null, Act.BlockedWhenPaused,
                    () => builderManager.SetCategory(c), () => select.SetSelected(c), () => menu.SetSelectionButtons(c));
                menu.SelectionButtons[i] = (RectTransform)b.transform;
                select.Buttons[i] = b.GetComponent<Image>();
            }
            // Index 3 is the Extractors button.
            menu.ExtractorButton = menu.SelectionButtons[3];
            Btn(menu.transform, "Previous", "<", Act.BlockedWhenPaused, () => builderManager.ShowPreviewBuilding());
            Btn(menu.transform, "Next", ">", Act.BlockedWhenPaused, () => builderManager.ShowNextBuilding());
            builderManager.SelectionMenu = menu;
            // The world's builder takes the same menu component.
            w.Builder.BuildPanel = menu;

            // The Title, Description and Cost labels, plus one per resource colour, start empty
            // and carry no language keys.
            var buildPanel = Win("BuildPanel", canvas).gameObject.AddComponent<BuildPanel>();
            var bp = buildPanel.transform;
            buildPanel.LabelBuildingTitle = Label(bp, "Title");
            buildPanel.LabelBuildingDescription = Label(bp, "Description");
            buildPanel.LabelBuildingCost = Label(bp, "Cost");
            buildPanel.LabelBuildingYellow = Label(bp, "Yellow");
            buildPanel.LabelBuildingGreen = Label(bp, "Green");
            buildPanel.LabelBuildingGrey = Label(bp, "Grey");

            // The panels that follow a selected building.
            var residencePanel = Win("ResidencePanel", canvas).gameObject.AddComponent<ResidencePanel>();
            var rp = residencePanel.transform;
            residencePanel.Title = Label(rp, "Title");
            // Slider i and blank slot i both follow GoodsNames[i], for example Sliders[0] named
            // "Food".
            residencePanel.Sliders = new Image[5];
            residencePanel.BlankSlots = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                residencePanel.Sliders[i] = Img(rp, GoodsNames[i], Kind.Fill);
                // Blank slots print as Blank0=blank through Blank4=blank while they keep their
                // original sprite.
                residencePanel.BlankSlots[i] = Img(rp, "Blank" + i, Kind.Icon, "blank").gameObject;
            }
            residencePanel.Stars = new GameObject[3];
            // Three star icons, Star1 to Star3, all with the sprite name "star".
            for (int i = 0; i < 3; i++) residencePanel.Stars[i] = Img(rp, "Star" + (i + 1), Kind.Icon, "star").gameObject;
            var upgrade = Btn(rp, "Upgrade", "STRING_UPGRADE", Act.BlockedWhenPaused, () => residencePanel.Upgrade());
            // Starts inactive, so a click is refused as "it is inactive" until the scripts
            // activate it.
            upgrade.gameObject.SetActive(false);
            residencePanel.UpgradeButton = upgrade.gameObject;

            var workersPanel = Win("WorkersPanel", canvas).gameObject.AddComponent<WorkersPanel>();
            Label(workersPanel.transform, "Title", "STRING_WORKERS");
            workersPanel.WorkersSlider = Img(workersPanel.transform, "Workers", Kind.Fill);
            // Clicks go straight to the WorkerManager, not to the panel.
            Btn(workersPanel.transform, "AddWorker", "+", Act.BlockedWhenPaused, () => workers.AddWorker());
            Btn(workersPanel.transform, "RemoveWorker", "-", Act.BlockedWhenPaused, () => workers.RemoveWorker());

            var goodsPanel = Win("GoodsProducerPanel", canvas).gameObject.AddComponent<GoodsProducerPanel>();
            var gp = goodsPanel.transform;
            goodsPanel.Title = Label(gp, "Title");
            goodsPanel.MaterialsSprites = Sprites(MaterialNames);
            goodsPanel.GoodsSprites = Sprites(GoodsNames);
            goodsPanel.MaterialsSlots = new RectTransform[3];
            goodsPanel.WarningImages = new Image[3];
            goodsPanel.ArrowSliders = new Image[3];
            // Three material slots. Each holds a material icon and a hidden warning image, and its
            // arrow fill is a sibling placed directly under the panel.
            for (int i = 0; i < 3; i++)
            {
                var slot = Ui("Slot" + i, gp);
                Img(slot.transform, "MaterialIcon", Kind.Icon);
                goodsPanel.WarningImages[i] = Img(slot.transform, "Missing" + i, Kind.Icon, "missing");
                goodsPanel.WarningImages[i].gameObject.SetActive(false);
                // A slot starts inactive, so Contents skips it and everything inside it until the
                // scripts activate it.
                slot.SetActive(false);
                goodsPanel.MaterialsSlots[i] = (RectTransform)slot.transform;
                // The arrows sit outside the slots, so they print even while their slot is hidden.
                goodsPanel.ArrowSliders[i] = Img(gp, "Arrow" + i, Kind.Fill);
            }
            goodsPanel.GoodsSlot = Img(gp, "Goods", Kind.Icon);
            goodsPanel.Gear = Img(gp, "Gear");
            goodsPanel.ProductionProgress = Img(gp, "Progress", Kind.Fill);

            var materialsPanel = Win("MaterialsProducerPanel", canvas).gameObject.AddComponent<MaterialsProducerPanel>();
            var mp = materialsPanel.transform;
            materialsPanel.Title = Label(mp, "Title");
            materialsPanel.MaterialsSprites = Sprites(MaterialNames);
            materialsPanel.MaterialSprite = Img(mp, "Material", Kind.Icon);
            materialsPanel.Gear = Img(mp, "Gear");
            materialsPanel.ProductionProgress = Img(mp, "Progress", Kind.Fill);

            // The class and window name is spelt "ExtratorPanel". It is registered and printed
            // under that exact name.
            var extractorPanel = Win("ExtratorPanel", canvas).gameObject.AddComponent<ExtratorPanel>();
            var ep = extractorPanel.transform;
            extractorPanel.Title = Label(ep, "Title");
            // Three colours, in the order yellow, green, grey.
            extractorPanel.ResourcesColor = new[] { Rgb(1f, 0.85f, 0.2f), Rgb(0.3f, 0.7f, 0.2f), Rgb(0.6f, 0.6f, 0.65f) };
            extractorPanel.ResourceSprite = Img(ep, "Resource");
            extractorPanel.Gear = Img(ep, "Gear");
            extractorPanel.ProductionProgress = Img(ep, "Progress", Kind.Fill);
            extractorPanel.DepletedPanel = Ui("DepletedPanel", ep);
            extractorPanel.DepletedLabel = Label(extractorPanel.DepletedPanel.transform, "Depleted");
            // Hidden at the start, so its label does not print.
            extractorPanel.DepletedPanel.SetActive(false);

            var monolithPanel = Win("MonolithPanel", canvas).gameObject.AddComponent<MonolithPanel>();
            monolithPanel.Title = Label(monolithPanel.transform, "Title");
            monolithPanel.Gear = Img(monolithPanel.transform, "Gear");
            monolithPanel.DigProgress = Img(monolithPanel.transform, "Dig", Kind.Fill);

            // The resources window: stored amounts, or production rates.
            var rwAnimator = Win("ResourcesWindow", canvas);
            // WindowHUD is added before ResourcesWindow on the same object.
            rwAnimator.gameObject.AddComponent<WindowHUD>();
            resourcesWindow = rwAnimator.gameObject.AddComponent<ResourcesWindow>();
            var rw = resourcesWindow.transform;
            Label(rw, "Title", "STRING_RESOURCES");
            resourcesWindow.YellowSlider = Img(rw, "Taxes", Kind.Fill);
            // Three rate labels, in the order YellowRate, Green, Grey.
            resourcesWindow.ResourcesProductionLabels = new[] { Label(rw, "YellowRate"), Label(rw, "Green"), Label(rw, "Grey") };
            var stored = Ui("StoredPanel", rw);
            resourcesWindow.StoredPanel = stored;
            Label(stored.transform, "MaterialsTitle", "STRING_MATERIALS");
            // The Labels helper names each label after a material with an empty suffix, for
            // example "Grain".
            resourcesWindow.MaterialsLabels = Labels(stored.transform, MaterialNames, "");
            Label(stored.transform, "GoodsTitle", "STRING_GOODS");
            resourcesWindow.GoodsLabels = Labels(stored.transform, GoodsNames, "");
            var rate = Ui("RatePanel", rw);
            resourcesWindow.RatePanel = rate;
            Label(rate.transform, "MaterialsTitle", "STRING_MATERIALS");
            // The In and Out labels are named like "GrainIn" and "GrainOut", giving ten material
            // labels in the rate panel.
            resourcesWindow.IncMaterialsLabels = Labels(rate.transform, MaterialNames, "In");
            resourcesWindow.OutMaterialsLabels = Labels(rate.transform, MaterialNames, "Out");
            Label(rate.transform, "GoodsTitle", "STRING_GOODS");
            resourcesWindow.IncGoodsLabels = Labels(rate.transform, GoodsNames, "In");
            resourcesWindow.OutGoodsLabels = Labels(rate.transform, GoodsNames, "Out");
            // Only the stored panel prints at first, because the inactive rate panel is skipped by
            // Contents.
            rate.SetActive(false);
            var rateButton = Btn(rw, "Rate", null, Act.BlockedWhenPaused, () => resourcesWindow.SelectRate());
            // The rate button has no label argument. Its plain "RateLabel" child is the text the
            // window changes.
            resourcesWindow.RateButtonLabel = Label(rateButton.transform, "RateLabel");
            Btn(rw, "CloseResources", "STRING_CLOSE", Act.BlockedWhenPaused, () => resourcesWindow.ClosePanel());
            // The Animator of the HUD's Resources button, which Btn added because its Act is not
            // None.
            resourcesWindow.ButtonAnimtor = resourcesButton.GetComponent<Animator>();

            var warningPanel = Win("WarningPanel", canvas).gameObject.AddComponent<WarningPanel>();
            var message = Label(warningPanel.transform, "Message");
            warningPanel.LanguageSetter = message.gameObject.AddComponent<LanguageSetter>();
            // Starts with an empty key. The warning component is left to set the key of each
            // message.
            warningPanel.LanguageSetter.DesiredString = "";
            // The MessageTimer is set to 4.
            warningPanel.MessageTimer = 4f;

            // The title menu, with its confirm, about and loading parts.
            var introGo = Ui("IntroMenu", canvas);
            // From here on, the HUD's Shown closure registered earlier can read this Animator.
            intro = introGo.AddComponent<Animator>();
            // The "Play" and "Load" clips each carry an event at time 1, sent to IntroMenu on this
            // object.
            intro.AddEvent("Play", "StartPlayer", 1f);
            intro.AddEvent("Load", "StartLoadProcess", 1f);
            var introMenu = introGo.AddComponent<IntroMenu>();
            introMenu.Animator = intro;
            // Shown until "Play" is set, the opposite of the HUD, so exactly one of the two counts
            // as shown at any time.
            Register("IntroMenu", introGo, () => !intro.GetBool("Play"));
            var it = introGo.transform;
            var newGame = Btn(it, "NewGame", "STRING_NEW_GAME", Act.None, () => introMenu.NewGame());
            var loadGame = Btn(it, "LoadGame", "STRING_LOAD_GAME", Act.None, () => introMenu.LoadGame());
            var about = Btn(it, "About", "STRING_ABOUT", Act.None, () => introMenu.About());
            // The array order is new, load, about.
            introMenu.Buttons = new[] { newGame, loadGame, about };
            // The PlayerDataManager gets the same load button that IntroMenu holds.
            data.LoadGameButton = loadGame;
            // The confirm window is a window nested inside the intro. Contents stops at it, so its
            // text prints on its own window line.
            introMenu.ConfirmNewGameWindow = Win("ConfirmNewGameWindow", it);
            var cw = introMenu.ConfirmNewGameWindow.transform;
            Label(cw, "Question", "STRING_CONFIRM_NEW_GAME");
            Btn(cw, "ConfirmNewGame", "STRING_YES", Act.None, () => introMenu.ConfirmNewGame());
            Btn(cw, "CancelNewGame", "STRING_NO", Act.None, () => introMenu.CancelNewGame());
            introMenu.AboutWindow = Win("AboutWindow", it);
            Label(introMenu.AboutWindow.transform, "AboutText", "STRING_ABOUT_TEXT");
            // The close button calls About again rather than a separate close method.
            Btn(introMenu.AboutWindow.transform, "AboutClose", "STRING_CLOSE", Act.None, () => introMenu.About());
            var loading = Label(it, "Loading", "STRING_LOADING");
            // Shown once the "Load" trigger count is above zero, and only until "Play" is set.
            Register("Loading", loading.gameObject, () => intro.TriggerCount("Load") > 0 && !intro.GetBool("Play"));
            // The options button's Animator doubles as the intro menu's pause button.
            introMenu.PauseButton = optionsButton.GetComponent<Animator>();

            // Options (it pauses the game) and the pause screen.
            options = Win("OptionsMenu", canvas).gameObject.AddComponent<OptionsMenu>();
            options.IconToScale = optionsIcon;
            var om = options.transform;
            Label(om, "Title", "STRING_OPTIONS");
            var music = Btn(om, "Music", "STRING_MUSIC", Act.None, () => sfx.SetMusicStatus());
            // Two icons per toggle, on first and off second, both children of the toggle button.
            sfx.MusicIcons = new[] { Img(music.transform, "MusicOn", Kind.Icon, "on"), Img(music.transform, "MusicOff", Kind.Icon, "off") };
            var audio = Btn(om, "Audio", "STRING_AUDIO", Act.None, () => sfx.SetAudioStatus());
            sfx.AudioIcons = new[] { Img(audio.transform, "AudioOn", Kind.Icon, "on"), Img(audio.transform, "AudioOff", Kind.Icon, "off") };
            // Copied to a local so the toggle lambda reads it at click time.
            var cameraMovement = w.CameraMovement;
            // Each press flips UseTapSettings.
            Btn(om, "ControlsMode", "STRING_CONTROLS", Act.None, () => cameraMovement.UseTapSettings = !cameraMovement.UseTapSettings);
            Btn(om, "Exit", "STRING_EXIT", Act.None, () => data.ExitGame());

            var pause = Ui("PauseScreen", canvas);
            Label(pause.transform, "Paused", "STRING_PAUSED");
            // Starts inactive. Its window counts as shown exactly while the object is active
            // itself.
            pause.SetActive(false);
            // GameManager receives the pause screen's transform.
            gm.PauseBlankScreen = (RectTransform)pause.transform;
            Register("PauseScreen", pause, () => pause.activeSelf);

            gm.LoseWindow = Win("LoseWindow", canvas);
            Label(gm.LoseWindow.transform, "GameOver", "STRING_GAME_OVER");
            gm.WinnerWindow = Win("WinWindow", canvas);
            Label(gm.WinnerWindow.transform, "Victory", "STRING_VICTORY");

            // The BuilderManager owns the upgrade window's Animator and closes it through the
            // button below.
            builderManager.UpgradeWindow = Win("UpgradeWindow", canvas);
            var uw = builderManager.UpgradeWindow.transform;
            Label(uw, "Upgraded", "STRING_VILLAGE_UPGRADED");
            Label(uw, "NewBuildings", "STRING_NEW_BUILDINGS");
            Btn(uw, "CloseUpgradeWindow", "STRING_CLOSE", Act.None, () => builderManager.CloseUpgradeWindow());

            // The tutorial: its first window (start or skip) and its step messages.
            var twAnimator = Win("TutorialWindow", canvas);
            twAnimator.gameObject.AddComponent<WindowHUD>();
            tutorial.TutorialWindow = twAnimator.gameObject.AddComponent<TutorialWindow>();
            var tw = twAnimator.transform;
            Label(tw, "Welcome", "STRING_TUTORIAL_WELCOME");
            // Closes the window first, then starts the tutorial.
            Btn(tw, "TutorialStart", "STRING_START", Act.None, () => tutorial.CloseWindow(), () => tutorial.StartTutorial());
            // Turns the tutorial off, then closes the window.
            Btn(tw, "TutorialSkip", "STRING_SKIP", Act.None, () => tutorial.SetTutorial(false), () => tutorial.CloseWindow());
            var tmAnimator = Win("TutorialMessage", canvas);
            tmAnimator.gameObject.AddComponent<WindowHUD>();
            // One component is stored in three places: the tm local, the static Tutorial, and
            // TutorialSystem.TutorialMessage.
            var tm = Tutorial = tutorial.TutorialMessage = tmAnimator.gameObject.AddComponent<TutorialMessage>();
            tm.TutorialImage = Img(tm.transform, "Image");
            tm.TutorialDescription = Label(tm.transform, "Description");
        }

        /// <summary>
        /// One plain label per name, called name plus suffix, in array order. For example,
        /// ("Grain", "Out") becomes "GrainOut".
        /// </summary>
        static Text[] Labels(Transform parent, string[] names, string suffix)
        {
            var t = new Text[names.Length];
            for (int i = 0; i < t.Length; i++) t[i] = Label(parent, names[i] + suffix);
            return t;
        }
    }
}
