// The garage scene, built in code as Unity would load it from the scene file (no art: blank
// placeholders), started as Unity starts a scene, and printed as the player would see it.
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Rateme;

public static class GarageScene
{
    /// <summary>
    /// Builds the scene with the garage root switched off, so no component wakes while its fields
    /// are still being filled. It then switches the root on, runs one frame and returns the panel,
    /// whose parent is the garage root that Print starts from.
    /// </summary>
    public static GarageVehiclePanel Build()
    {
        // Drops every object of an earlier build from GameObject.scene, so Find cannot reach them.
        GameObject.scene.Clear();
        GameObject garage = Make("Garage", null);
        // While the root is off, AddComponent runs no Awake or OnEnable, because the stub enables
        // a behaviour only on an object that is active in the hierarchy.
        garage.SetActive(false);

        Shader oneColor = new Shader { name = "Garage/Paint" }, twoColor = new Shader { name = "Garage/TwoTonePaint" };
        // Index 2 of each paint list uses the two-colour shader and carries a second colour under
        // _Color2; the first two carry only _Color.
        CarCustomization.MaterialArray2D paints = new CarCustomization.MaterialArray2D { materialArray = new[] {
            Paint("Red", oneColor, new Color(0.8f, 0.1f, 0.1f)),
            Paint("Blue", oneColor, new Color(0.1f, 0.2f, 0.8f)),
            Paint("BlackAndYellow", twoColor, new Color(0, 0, 0), new Color(1, 0.9f, 0)) } };
        CarCustomization.MaterialArray2D rimPaints = new CarCustomization.MaterialArray2D { materialArray = new[] {
            Paint("Silver", oneColor, new Color(0.75f, 0.75f, 0.75f)),
            Paint("Black", oneColor, new Color(0, 0, 0)),
            Paint("GoldAndBlack", twoColor, new Color(1, 0.8f, 0.2f), new Color(0, 0, 0)) } };

        GameObject panelObject = Make("GaragePanel", garage);
        GarageVehiclePanel panel = panelObject.AddComponent<GarageVehiclePanel>();
        panel.shaderName1Color = oneColor.name;
        panel.shaderName2Color = twoColor.name;
        panel.vehicleNames = new[] { "Coupe", "Pickup", "Racer" };
        // One Vector4 per vehicle, in vehicleNames order; each holds four values, as many as the
        // stat bars built below.
        panel.vehicleStats = new[] { new Vector4(0.3f, 0.5f, 0.4f, 0.6f), new Vector4(0.4f, 0.3f, 0.7f, 0.5f), new Vector4(0.8f, 0.8f, 0.5f, 0.4f) };
        panel.vehiclePrices = new[] { new Vector2(5000, 10), new Vector2(12000, 25), new Vector2(30000, 60) };
        // Owned flags and the paint, rim and rim-paint indices start zeroed, one slot per vehicle:
        // no car is owned and every index is 0.
        panel.ownedCars = new bool[3];
        panel.vehiclePaint = new int[3];
        panel.vehicleRims = new int[3];
        panel.vehicleRimPaint = new int[3];
        // All three vehicles share the one MaterialArray2D object, so a change to its array shows
        // on every car.
        panel.vehicleMaterials = new[] { paints, paints, paints };
        panel.paintPrices = new[] { new Vector2(500, 1), new Vector2(800, 2), new Vector2(1500, 4) };
        panel.rims = new[] { Rim("RimSport"), Rim("RimClassic") };
        panel.wheelScale = new[] { 1, 1.2f, 0.9f };
        panel.rimPrices = new[] { new Vector2(1000, 2), new Vector2(2000, 5) };
        panel.rimMaterials = new[] { rimPaints, rimPaints };
        // Three prices, one per material in rimPaints, as paintPrices has one per material in
        // paints.
        panel.rimPaintPrices = new[] { new Vector2(300, 1), new Vector2(300, 1), new Vector2(600, 2) };
        panel.upgradePrices = new[] { new Vector2(100, 1), new Vector2(150, 2), new Vector2(120, 1), new Vector2(200, 3) };
        panel.buttonSelectedColor = new Color(1, 0.8f, 0);

        panel.carParent = Make("Cars", garage);
        // Cars are made in vehicleNames order, so vehicles[i] is the car named vehicleNames[i];
        // each is a child of Cars.
        panel.vehicles = panel.vehicleNames.Select(name => Car(name, panel.carParent)).ToArray();
        Add<Text>("CarNameText", panelObject);
        panel.vehiclePanelButtons = new[] { "TabVehicle", "TabPaint", "TabRims", "TabRimPaint" }.Select(name => Add<Image>(name, panelObject).gameObject).ToArray();

        // Gives VehicleCanvas the children ButtonPurchaseCar, ButtonPurchaseCarGold,
        // ButtonPurchaseUpgrades and ButtonPurchaseUpgradesGold, each with a Text child named
        // Text.
        panel.vehicleCanvas = Canvas("VehicleCanvas", panelObject, "Car", "Upgrades");
        panel.vehicleScrollSelect = Add<ScrollRect>("VehicleList", panel.vehicleCanvas);
        // Makes VehicleButton0 to VehicleButton2 under the list, each with empty SelectedCar and
        // PurchasedCar children.
        panel.vehicleButtons = Buttons(panel.vehicleScrollSelect, "VehicleButton", 3, "SelectedCar", "PurchasedCar");
        panel.vehicleStatBar = Enumerable.Range(0, 4).Select(i => Add<Image>("StatBar" + i, panel.vehicleCanvas)).ToArray();
        panel.vehicleStatIncreaseBar = Enumerable.Range(0, 4).Select(i => Add<Image>("StatUpgradeBar" + i, panel.vehicleCanvas)).ToArray();

        panel.paintCanvas = Canvas("PaintCanvas", panelObject, "Paint");
        panel.paintScrollSelect = Add<ScrollRect>("PaintList", panel.paintCanvas);
        panel.paintButtons = Swatches(panel.paintScrollSelect, "PaintButton", 3);
        panel.rimCanvas = Canvas("RimCanvas", panelObject, "Rims");
        panel.rimScrollSelect = Add<ScrollRect>("RimList", panel.rimCanvas);
        panel.rimButtons = Buttons(panel.rimScrollSelect, "RimButton", 2, "SelectedItem", "PurchasedItem");
        panel.rimPaintCanvas = Canvas("RimPaintCanvas", panelObject, "RimPaint");
        panel.rimPaintScrollSelect = Add<ScrollRect>("RimPaintList", panel.rimPaintCanvas);
        panel.rimPaintButtons = Swatches(panel.rimPaintScrollSelect, "RimPaintButton", 3);

        GameObject managers = Make("Managers", garage);
        GarageManager garageManager = managers.AddComponent<GarageManager>();
        // These values are set before activation, so they serve only as the defaults that Awake
        // passes to PlayerPrefsHelper.GetInt. With no saved money key the purse starts at 20000;
        // otherwise the saved value wins.
        garageManager.money = 20000;
        garageManager.gold = 50;
        SoundManager soundManager = managers.AddComponent<SoundManager>();
        soundManager.audioSource = managers.AddComponent<AudioSource>();
        soundManager.boughtSound = new AudioClip { name = "Bought" };
        soundManager.buttonSwitchSound = new AudioClip { name = "ButtonSwitch" };
        managers.AddComponent<AnalyticsHandler>();
        managers.AddComponent<RatemeHandler>();
        Make("Center", garage).AddComponent<GetCenter>().referenceCenter = panel.vehicles[0];

        // Switching on wakes behaviours depth first, in the order their objects were parented.
        // Each behaviour gets Awake and then OnEnable before the next one wakes. GaragePanel comes
        // before Managers, so the panel's Awake and OnEnable run before this build's GarageManager
        // and SoundManager set their instance fields.
        garage.SetActive(true);
        // Runs Start once on each behaviour woken above, in the order they woke.
        MonoBehaviour.Frame();
        return panel;
    }

    // What the player sees: every active object with its text, bar fill and colour, material, list position
    public static void Print(GameObject obj, string indent = "")
    {
        // Only activeSelf is checked here: when a parent is off, the call for it has already
        // returned, so its subtree is never reached.
        if (!obj.activeSelf)
        {
            return;
        }
        Text text = obj.GetComponent<Text>();
        Image image = obj.GetComponent<Image>();
        Renderer renderer = obj.GetComponent<Renderer>();
        ScrollRect list = obj.GetComponent<ScrollRect>();
        // Each part appears only when that component is present, through Object's bool conversion.
        // Money and gold are read from GarageManager.instance, not from this object's own
        // component.
        Console.WriteLine(indent + obj.name
            + (text ? " \"" + text.text + "\"" : "")
            + (image ? " fill " + image.fillAmount.ToString("0.##") + " " + image.color : "")
            + (renderer ? " material " + renderer.material?.name + " scale " + obj.transform.localScale.x : "")
            + (list ? " position " + list.horizontalNormalizedPosition + " velocity " + list.velocity : "")
            + (obj.GetComponent<GetCenter>() ? " at " + obj.transform.position : "")
            + (obj.GetComponent<GarageManager>() ? " money " + GarageManager.instance.money + " gold " + GarageManager.instance.gold : ""));
        // The stub's Transform enumerator walks a copy of the children, in the order they were
        // parented.
        foreach (Transform child in obj.transform)
        {
            Print(child.gameObject, indent + "  ");
        }
    }

    /// <summary>
    /// With a null parent the object is a root. Each name in children becomes an empty child, in
    /// the given order, and every object made here also enters GameObject.scene.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params string[] children)
    {
        GameObject obj = new GameObject(name);
        if (parent)
        {
            obj.transform.parent = parent.transform;
        }
        foreach (string child in children)
        {
            Make(child, obj);
        }
        return obj;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// colors needs at least one entry, or colors[0] throws; a third or later colour is ignored.
    /// </summary>
    static Material Paint(string name, Shader shader, params Color[] colors)
    {
        Material material = new Material(shader) { name = name };
        material.SetColor("_Color", colors[0]);
        if (colors.Length > 1)
        {
            material.SetColor("_Color2", colors[1]);
        }
        return material;
    }

    static GameObject Car(string name, GameObject parent)
    {
        GameObject car = Make(name, parent, "WheelFrontLeft", "WheelFrontRight", "WheelRearLeft", "WheelRearRight");
        // Only the bounds centre is set, 0.6 above the car's origin; the renderer is given no
        // material.
        car.AddComponent<Renderer>().bounds = new Bounds { center = new Vector3(0, 0.6f, 0) };
        return car;
    }

    // A rim model: a prefab, not in the garage itself
    static GameObject Rim(string name)
    {
        // As a root, the rim is left out of Print's walk from the garage, though it is still
        // listed in GameObject.scene.
        GameObject rim = Make(name, null);
        rim.AddComponent<Renderer>();
        return rim;
    }

    // A tab's canvas with the cash and gold purchase buttons of each item, their price in a Text child
    static GameObject Canvas(string name, GameObject parent, params string[] items)
    {
        GameObject canvas = Make(name, parent);
        foreach (string item in items)
        {
            // The gold button follows the cash button for each item, so the canvas children come
            // in pairs, in item order.
            Add<Text>("Text", Make("ButtonPurchase" + item, canvas));
            Add<Text>("Text", Make("ButtonPurchase" + item + "Gold", canvas));
        }
        return canvas;
    }

    static GameObject[] Buttons(ScrollRect list, string name, int count, params string[] children)
    {
        // Buttons are numbered from 0: for example, name RimButton with count 2 gives RimButton0
        // and RimButton1, in that child order.
        return Enumerable.Range(0, count).Select(i => Make(name + i, list.gameObject, children)).ToArray();
    }

    static GameObject[] Swatches(ScrollRect list, string name, int count)
    {
        // Each swatch gets SelectedItem and PurchasedItem first, then PaintColorLeft and
        // PaintColorRight, so the two colour images are its third and fourth children.
        GameObject[] buttons = Buttons(list, name, count, "SelectedItem", "PurchasedItem");
        foreach (GameObject button in buttons)
        {
            Add<Image>("PaintColorLeft", button);
            Add<Image>("PaintColorRight", button);
        }
        return buttons;
    }
}
