/*
 * Runs the garage vehicle panel, where the player picks a vehicle, previews and buys paint, rims,
 * rim paint and stat upgrades, paying with cash (the x of each price Vector2) or gold (the y).
 * Start finds the UI buttons by name, loads saved ownership, customisation and stats from
 * PlayerPrefs, then shows the saved vehicle. The OnSelect* handlers store a preview index in
 * currentVehicle, selectedPaint, selectedRim or selectedRimPaint and apply it to the model. The
 * Purchase* methods read those indexes to charge and save, and SetPurchased* restore what is
 * already bought. SetCanvas switches between four sub-canvases, and the three customisation
 * canvases only open for owned cars.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using WelbeVel.Rateme;

/// <summary>
/// The per-vehicle arrays (vehicles, vehicleButtons, vehicleNames, vehicleStats, ownedCars,
/// vehicleMaterials, vehiclePaint, vehicleRims, vehicleRimPaint, wheelScale, vehiclePrices) are
/// parallel and all indexed by the same vehicle index, so they must be kept the same length and
/// order.
/// </summary>
public class GarageVehiclePanel : MonoBehaviour
{
    /// <summary>
    /// Alpha given to every tab button in vehiclePanelButtons that is not the current canvas when
    /// SetCanvas recolours them.
    /// </summary>
    public float buttonAlpha = 0.588f;
    public GameObject carParent, vehicleCanvas, paintCanvas, rimCanvas, rimPaintCanvas;
    /// <summary>
    /// Entries of vehicles may be null, which OnSelect tolerates, but vehicleButtons[i] is used for
    /// every i below vehicles.Length. vehiclePanelButtons is indexed 0 to 3 by SetCanvas.
    /// </summary>
    public GameObject[] vehicles, vehicleButtons, vehiclePanelButtons;
    public string[] vehicleNames;
    /// <summary>
    /// Four stats per vehicle in x, y, z, w, used directly as Image fill amounts (0 to 1) for stat
    /// bars 0 to 3. Start replaces the Inspector values with saved ones when a save exists.
    /// </summary>
    public Vector4[] vehicleStats;
    /// <summary>
    /// vehicleStatBar shows the committed stats and vehicleStatIncreaseBar shows the pending
    /// preview. Upgrade cost is the gap between them, so both need at least four entries.
    /// </summary>
    public Image[] vehicleStatBar, vehicleStatIncreaseBar;
    /// <summary>
    /// Start overwrites every Inspector value from PlayerPrefs, with false for a vehicle that has
    /// never been saved.
    /// </summary>
    public bool[] ownedCars;
    private Text vehicleNameText;
    /// <summary>
    /// Shader names that SetPaintColors compares against each material's shader to decide whether a
    /// swatch shows one colour (_Color) or two (_Color and _Color2).
    /// </summary>
    public string shaderName1Color, shaderName2Color;
    /// <summary>
    /// Indexed as vehicleMaterials[vehicle].materialArray[paint]. The paint index also indexes
    /// paintButtons and paintPrices.
    /// </summary>
    public CarCustomization.MaterialArray2D[] vehicleMaterials;
    public GameObject[] paintButtons;
    /// <summary>
    /// Committed (bought) paint index per vehicle. selectedPaint holds the index being previewed.
    /// </summary>
    public int[] vehiclePaint;
    private int selectedPaint;
    private GameObject paintPurchaseButton, paintPurchaseButtonGold;
    public GameObject[] rimButtons;
    /// <summary>
    /// Committed rim index per vehicle. A rim index also selects the prefab in rims, the material
    /// set in rimMaterials and the price in rimPrices.
    /// </summary>
    public int[] vehicleRims;
    private int selectedRim;
    private GameObject rimPurchaseButton, rimPurchaseButtonGold;
    public GameObject[] rims;
    /// <summary>
    /// Per-vehicle multiplier applied to each instantiated rim's local scale.
    /// </summary>
    public float[] wheelScale;
    /// <summary>
    /// Indexed as rimMaterials[rim].materialArray[rimPaint], so the same rim paint index can give a
    /// different material on a different rim.
    /// </summary>
    public CarCustomization.MaterialArray2D[] rimMaterials;
    public GameObject[] rimPaintButtons;
    public int[] vehicleRimPaint;
    private int selectedRimPaint;
    private GameObject rimPaintPurchaseButton, rimPaintPurchaseButtonGold;
    public ScrollRect vehicleScrollSelect, paintScrollSelect, rimScrollSelect, rimPaintScrollSelect;
    /// <summary>
    /// Index of the vehicle on display. Every customisation, purchase and upgrade method acts on
    /// this vehicle. It can point at an unowned vehicle while browsing.
    /// </summary>
    private int currentVehicle;
    private GameObject vehiclePurchaseButton, vehiclePurchaseButtonGold;
    private GameObject vehicleUpgradeButton, vehicleUpgradeButtonGold;
    public Color buttonSelectedColor;
    /// <summary>
    /// Each Vector2 holds the cash price in x and the gold price in y. upgradePrices has one entry
    /// per stat, priced per 0.1 step of fill, because the cost formula multiplies the fill gap by
    /// 10.
    /// </summary>
    public Vector2[] vehiclePrices, paintPrices, rimPrices, rimPaintPrices, upgradePrices;
    public GameObject ratePanel;

    // Use this for initialization
    void Start()
    {
        // GameObject.Find only returns active objects, so these lookups must run before the paint,
        // rim and rim paint canvases are deactivated a few lines below.
        vehicleNameText = GameObject.Find("CarNameText").GetComponent<Text>();
        vehiclePurchaseButton = GameObject.Find("ButtonPurchaseCar");
        vehiclePurchaseButtonGold = GameObject.Find("ButtonPurchaseCarGold");
        vehicleUpgradeButton = GameObject.Find("ButtonPurchaseUpgrades");
        vehicleUpgradeButtonGold = GameObject.Find("ButtonPurchaseUpgradesGold");
        // The upgrade buttons start hidden because no upgrade is pending until IncreaseStat raises
        // a preview bar.
        vehicleUpgradeButton.SetActive(false);
        paintPurchaseButton = GameObject.Find("ButtonPurchasePaint");
        paintPurchaseButtonGold = GameObject.Find("ButtonPurchasePaintGold");
        rimPurchaseButton = GameObject.Find("ButtonPurchaseRims");
        rimPurchaseButtonGold = GameObject.Find("ButtonPurchaseRimsGold");
        rimPaintPurchaseButton = GameObject.Find("ButtonPurchaseRimPaint");
        rimPaintPurchaseButtonGold = GameObject.Find("ButtonPurchaseRimPaintGold");
        // The panel always opens on canvas 0, the vehicle list.
        vehicleCanvas.SetActive(true);
        paintCanvas.SetActive(false);
        rimCanvas.SetActive(false);
        rimPaintCanvas.SetActive(false);

        // Ownership is saved per vehicle under the key "ownedCars" plus the index, for example
        // "ownedCars2".
        for(int i = 0; i < ownedCars.Length; i++)
        {
            ownedCars[i] = PlayerPrefsHelper.GetBool("ownedCars" + i, false);
        }

        // Saved selection. OnSelect only writes it for owned vehicles, so browsing an unowned car
        // never becomes the saved choice.
        currentVehicle = PlayerPrefsHelper.GetInt("currentVehicle", 0);

        // Customisation values are only replaced when a key exists, so a vehicle never saved keeps
        // its Inspector default paint, rim and rim paint.
        for (int i = 0; i < vehiclePaint.Length; i++)
        {
            if (PlayerPrefs.HasKey("vehiclePaint" + i))
            {
                vehiclePaint[i] = PlayerPrefsHelper.GetInt("vehiclePaint" + i);
            }
        }
        for (int i = 0; i < vehicleRims.Length; i++)
        {
            if (PlayerPrefs.HasKey("vehicleRims" + i))
            {
                vehicleRims[i] = PlayerPrefsHelper.GetInt("vehicleRims" + i);
            }
        }
        for (int i = 0; i < vehicleRimPaint.Length; i++)
        {
            if (PlayerPrefs.HasKey("vehicleRimPaint" + i))
            {
                vehicleRimPaint[i] = PlayerPrefsHelper.GetInt("vehicleRimPaint" + i);
            }
        }
        for (int i = 0; i < vehicleStats.Length; i++)
        {
            // Only the X key is checked because ApplyUpgrades always writes all four stat keys
            // together.
            if (PlayerPrefs.HasKey("vehicleStatsX" + i))
            {
                vehicleStats[i].x = PlayerPrefsHelper.GetFloat("vehicleStatsX" + i);
                vehicleStats[i].y = PlayerPrefsHelper.GetFloat("vehicleStatsY" + i);
                vehicleStats[i].z = PlayerPrefsHelper.GetFloat("vehicleStatsZ" + i);
                vehicleStats[i].w = PlayerPrefsHelper.GetFloat("vehicleStatsW" + i);
            }
        }

        // currentVehicle must be loaded before this call. OnSelect also rebuilds paint, rims and
        // rim paint for that vehicle. SetPurchasedVehicles is called with its default false, so it
        // only refreshes the owned badges and buys nothing.
        OnSelect(currentVehicle);
        SetPurchasedVehicles();
        SetPurchasedPaint();
        SetPurchasedRims();
        SetPurchasedRimPaint();
    }

    void OnEnable()
    {
        // The vehicle models live under carParent, which is only visible while this panel is
        // enabled.
        carParent.SetActive(true);
    }

    void OnDisable()
    {
        // Reselecting the current vehicle restores its committed paint, rims, rim paint and stat
        // bars, discarding any unbought preview. The panel is then reset to canvas 0 with the list
        // scrolled back to the start before the cars are hidden.
        OnSelect(currentVehicle);
        SetCanvas(0);
        vehicleScrollSelect.horizontalNormalizedPosition = 0;
        carParent.SetActive(false);
    }

    /// <summary>
    /// Displays vehicle number `vehicle`: resets both stat bars to its stored stats (dropping any
    /// pending upgrade), shows only that model and its selection marker, and shows the cash and
    /// gold purchase buttons with prices if it is not owned. It ends by reapplying that vehicle's
    /// committed paint, rims and rim paint. UI buttons pass the vehicle index; Start and OnDisable
    /// pass currentVehicle.
    /// </summary>
    public void OnSelect(int vehicle)
    {
        // Setting both bars equal below means no upgrade is pending, so the upgrade buttons must
        // be hidden as well.
        vehicleUpgradeButton.SetActive(false);
        vehicleUpgradeButtonGold.SetActive(false);

        // Maps bar index 0 to 3 onto the x, y, z and w components of the stored stats.
        for (int j = 0; j < 4; j++)
        {
            switch (j)
            {
                case 0:
                    vehicleStatBar[j].fillAmount = vehicleStats[vehicle].x;
                    vehicleStatIncreaseBar[j].fillAmount = vehicleStats[vehicle].x;
                    break;
                case 1:
                    vehicleStatBar[j].fillAmount = vehicleStats[vehicle].y;
                    vehicleStatIncreaseBar[j].fillAmount = vehicleStats[vehicle].y;
                    break;
                case 2:
                    vehicleStatBar[j].fillAmount = vehicleStats[vehicle].z;
                    vehicleStatIncreaseBar[j].fillAmount = vehicleStats[vehicle].z;
                    break;
                case 3:
                    vehicleStatBar[j].fillAmount = vehicleStats[vehicle].w;
                    vehicleStatIncreaseBar[j].fillAmount = vehicleStats[vehicle].w;
                    break;
            }
        }

        // Every model and every SelectedCar marker is switched off first, then only the matching
        // index is switched back on, so exactly one marker stays visible.
        for (int i = 0; i < vehicles.Length; i++)
		{
            if (vehicles[i] != null)
            {
                vehicles[i].SetActive(false);
            }

            foreach (Transform child in vehicleButtons[i].transform)
            {
                if (child.name == "SelectedCar")
                {
                    child.gameObject.SetActive(false);
                }
            }

			// If `vehicle` matches no index, currentVehicle keeps its old value while all models
			// and markers remain hidden.
			if (i == vehicle)
			{
                currentVehicle = i;
                if (ownedCars[i] == true)
                {
                    PlayerPrefsHelper.SetInt("currentVehicle", currentVehicle);
                }
                if (vehicles[i] != null)
                {
                    vehicles[i].SetActive(true);
                }
                if (vehicles[i] != null)
                {
                    // Local rotation is reset to zero each time a vehicle is selected.
                    vehicles[i].transform.localEulerAngles = Vector3.zero;
                }
                vehicleNameText.text = vehicleNames[vehicle];

                if (ownedCars[i] == true)
                {
                    vehiclePurchaseButton.SetActive(false);
                    vehiclePurchaseButtonGold.SetActive(false);
                }
                else
                {
                    vehiclePurchaseButton.SetActive(true);
                    vehiclePurchaseButtonGold.SetActive(true);

                    // The price goes into every child that has a Text component. A float such as
                    // 2500 prints as "2500".
                    foreach (Transform child in vehiclePurchaseButton.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = vehiclePrices[i].x.ToString();
                        }
                    }
                    foreach (Transform child in vehiclePurchaseButtonGold.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = vehiclePrices[i].y.ToString();
                        }
                    }
                }

                foreach (Transform child in vehicleButtons[i].transform)
                {
                    if (child.name == "SelectedCar")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
		}

        // These run after currentVehicle changes so the newly shown model gets its own committed
        // customisation instead of the previous car's preview.
        SetPurchasedPaint();
        SetPurchasedRims();
        SetPurchasedRimPaint();
    }

    /// <summary>
    /// Previews paint number `paint` on the current vehicle by swapping its renderer material right
    /// away, without saving. Purchase buttons with prices appear only when it differs from the
    /// bought paint. selectedPaint keeps the index for PurchasePaint. The preview material stays
    /// until SetPurchasedPaint runs again, for example from SetCanvas or OnSelect.
    /// </summary>
    public void OnSelectPaint(int paint)
    {
        for (int i = 0; i < paintButtons.Length; i++)
        {
            foreach (Transform child in paintButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == paint)
            {
                selectedPaint = i;
                // Only the Renderer on the vehicle's root object is recoloured. Child renderers
                // keep their materials.
                Renderer selectVehicleRenderer = vehicles[currentVehicle].GetComponent<Renderer>();
                selectVehicleRenderer.material = vehicleMaterials[currentVehicle].materialArray[paint];

                if (vehiclePaint[currentVehicle] == paint)
                {
                    paintPurchaseButton.SetActive(false);
                    paintPurchaseButtonGold.SetActive(false);
                }
                else
                {
                    paintPurchaseButton.SetActive(true);
                    paintPurchaseButtonGold.SetActive(true);

                    foreach (Transform child in paintPurchaseButton.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = paintPrices[i].x.ToString();
                        }
                    }
                    foreach (Transform child in paintPurchaseButtonGold.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = paintPrices[i].y.ToString();
                        }
                    }
                }

                foreach (Transform child in paintButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Previews rim number `rim`: on every transform under the current vehicle whose name starts
    /// with "Wheel", the existing children are destroyed and a new instance of the rim prefab is
    /// parented there. The committed rim paint is then reapplied, using the new rim's material set,
    /// and the purchase buttons are shown if this rim is not the one already bought.
    /// </summary>
    public void OnSelectRim(int rim)
    {
        for (int i = 0; i < rimButtons.Length; i++)
        {
            foreach (Transform child in rimButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == rim)
            {
                selectedRim = i;

                // GetComponentsInChildren returns a snapshot array that includes the vehicle's own
                // transform, so objects instantiated inside the loop are not visited again.
                Transform[] allChildren = vehicles[currentVehicle].transform.GetComponentsInChildren<Transform>();
                foreach (Transform child in allChildren)
                {
                    if (child.name.StartsWith("Wheel"))
                    {
                        // Destroy is deferred until the end of the frame, so the children being
                        // enumerated stay in place and the loop is not disturbed.
                        foreach(Transform wheel in child)
                        {
                            Destroy(wheel.gameObject);
                        }

                        GameObject newRimsParent = Instantiate(rims[selectedRim]);
                        // Assigning parent keeps the world scale, so localScale is first divided
                        // by the wheel's world scale before wheelScale multiplies it. For example,
                        // with prefab scale 1, a wheel world scale of 2 and wheelScale 0.8, the
                        // local scale goes 0.5 then 0.4, giving a world size of 0.8.
                        newRimsParent.transform.parent = child;
                        newRimsParent.transform.localPosition = Vector3.zero;
                        newRimsParent.transform.localEulerAngles = Vector3.zero;
                        newRimsParent.transform.localScale *= wheelScale[currentVehicle];
                    }
                }

                // ApplyRimPaint reads rimMaterials[selectedRim], so selectedRim has to be set (as
                // above) before this call.
                ApplyRimPaint(vehicleRimPaint[currentVehicle]);

                if (vehicleRims[currentVehicle] == rim)
                {
                    rimPurchaseButton.SetActive(false);
                    rimPurchaseButtonGold.SetActive(false);
                }
                else
                {
                    rimPurchaseButton.SetActive(true);
                    rimPurchaseButtonGold.SetActive(true);

                    foreach (Transform child in rimPurchaseButton.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = rimPrices[i].x.ToString();
                        }
                    }
                    foreach (Transform child in rimPurchaseButtonGold.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = rimPrices[i].y.ToString();
                        }
                    }
                }

                foreach (Transform child in rimButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Previews rim paint number `paint` on the current rims without saving, and shows purchase
    /// buttons with prices unless it matches the bought rim paint. selectedRimPaint keeps the index
    /// for PurchaseRimPaint.
    /// </summary>
    public void OnSelectRimPaint(int paint)
    {
        for (int i = 0; i < rimPaintButtons.Length; i++)
        {
            foreach (Transform child in rimPaintButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == paint)
            {
                selectedRimPaint = i;

                ApplyRimPaint(selectedRimPaint);

                if (vehicleRimPaint[currentVehicle] == paint)
                {
                    rimPaintPurchaseButton.SetActive(false);
                    rimPaintPurchaseButtonGold.SetActive(false);
                }
                else
                {
                    rimPaintPurchaseButton.SetActive(true);
                    rimPaintPurchaseButtonGold.SetActive(true);

                    foreach (Transform child in rimPaintPurchaseButton.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = rimPaintPrices[i].x.ToString();
                        }
                    }
                    foreach (Transform child in rimPaintPurchaseButtonGold.transform)
                    {
                        if (child.GetComponent<Text>())
                        {
                            child.GetComponent<Text>().text = rimPaintPrices[i].y.ToString();
                        }
                    }
                }

                foreach (Transform child in rimPaintButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the material of each direct child of every "Wheel…" transform to
    /// rimMaterials[selectedRim].materialArray[paint]. It relies on each such child having a
    /// Renderer. Children still waiting for a deferred Destroy are recoloured too.
    /// </summary>
    void ApplyRimPaint(int paint)
    {
        Transform[] allChildren = vehicles[currentVehicle].transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name.StartsWith("Wheel"))
            {
                foreach (Transform rim in child)
                {
                    Renderer rimRenderer = rim.GetComponent<Renderer>();
                    rimRenderer.material = rimMaterials[selectedRim].materialArray[paint];
                }
            }
        }
    }

    public void PurchaseRimPaint(bool useGold = false)
    {
        // Thanks to short-circuit evaluation only one currency is charged: SpendMoney runs only
        // when useGold is false, and SpendGold only when it is true. If the spend call returns
        // false, nothing is saved or changed.
        if ((useGold == false && GarageManager.instance.SpendMoney((int)rimPaintPrices[selectedRimPaint].x) == true) ||
            (useGold == true && GarageManager.instance.SpendGold((int)rimPaintPrices[selectedRimPaint].y) == true))
        {
            SoundManager.instance.PlayBoughtSound();
            // The bought rim paint is saved for the current vehicle only, under "vehicleRimPaint"
            // plus its index.
            vehicleRimPaint[currentVehicle] = selectedRimPaint;
            PlayerPrefsHelper.SetInt("vehicleRimPaint" + currentVehicle, selectedRimPaint);
            SetPurchasedRimPaint();
            rimPaintPurchaseButton.SetActive(false);
            rimPaintPurchaseButtonGold.SetActive(false);

            if (useGold == false)
            {
                // The cast truncates the price float, so 149.9 would be logged as "$149".
                AnalyticsHandler.instance.LogEvent("Item Purchased Cash", "Vehicle: Rim Paint, $" + ((int)rimPaintPrices[selectedRimPaint].x).ToString());
            }
            else
            {
                AnalyticsHandler.instance.LogEvent("Item Purchased Gold", "Vehicle: Rim Paint, " + ((int)rimPaintPrices[selectedRimPaint].y).ToString() + " Gold");
            }
        }
    }

    /// <summary>
    /// Charges the price of selectedPaint, the paint last previewed by OnSelectPaint. On success it
    /// commits and saves that index for the current vehicle and marks it purchased. On failure
    /// nothing changes.
    /// </summary>
    public void PurchasePaint(bool useGold = false)
    {
        if ((useGold == false && GarageManager.instance.SpendMoney((int)paintPrices[selectedPaint].x) == true) ||
            (useGold == true && GarageManager.instance.SpendGold((int)paintPrices[selectedPaint].y) == true))
        {
            SoundManager.instance.PlayBoughtSound();
            vehiclePaint[currentVehicle] = selectedPaint;
            PlayerPrefsHelper.SetInt("vehiclePaint" + currentVehicle, selectedPaint);
            SetPurchasedPaint();
            paintPurchaseButton.SetActive(false);
            paintPurchaseButtonGold.SetActive(false);

            if (useGold == false)
            {
                AnalyticsHandler.instance.LogEvent("Item Purchased Cash", "Vehicle: Paint, $" + ((int)paintPrices[selectedPaint].x).ToString());
            }
            else
            {
                AnalyticsHandler.instance.LogEvent("Item Purchased Gold", "Vehicle: Paint, " + ((int)paintPrices[selectedPaint].y).ToString() + " Gold");
            }
        }
    }

    /// <summary>
    /// Charges the price of selectedRim and, on success, commits and saves it. vehicleRimPaint is
    /// left as it is, so SetPurchasedRims then applies the same rim paint index from the new rim's
    /// material set.
    /// </summary>
    public void PurchaseRims(bool useGold = false)
    {
        if ((useGold == false && GarageManager.instance.SpendMoney((int)rimPrices[selectedRim].x) == true) ||
            (useGold == true && GarageManager.instance.SpendGold((int)rimPrices[selectedRim].y) == true))
        {
            SoundManager.instance.PlayBoughtSound();
            vehicleRims[currentVehicle] = selectedRim;
            PlayerPrefsHelper.SetInt("vehicleRims" + currentVehicle, selectedRim);
            SetPurchasedRims();
            rimPurchaseButton.SetActive(false);
            rimPurchaseButtonGold.SetActive(false);

            if (useGold == false)
            {
                AnalyticsHandler.instance.LogEvent("Item Purchased Cash", "Vehicle: Rims, $" + ((int)rimPrices[selectedRim].x).ToString());
            }
            else
            {
                AnalyticsHandler.instance.LogEvent("Item Purchased Gold", "Vehicle: Rims, " + ((int)rimPrices[selectedRim].y).ToString() + " Gold");
            }
        }
    }

    /// <summary>
    /// Restores the committed paint: it puts the bought material back on the renderer, resets
    /// selectedPaint to it, clears every SelectedItem and PurchasedItem marker, turns both on for
    /// the bought paint only, and hides the paint purchase buttons.
    /// </summary>
    void SetPurchasedPaint()
    {
        Renderer selectVehicleRenderer = vehicles[currentVehicle].GetComponent<Renderer>();
        selectVehicleRenderer.material = vehicleMaterials[currentVehicle].materialArray[vehiclePaint[currentVehicle]];
        selectedPaint = vehiclePaint[currentVehicle];
        for (int i = 0; i < paintButtons.Length; i++)
        {
            foreach (Transform child in paintButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
                if (child.name == "PurchasedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == selectedPaint)
            {
                foreach (Transform child in paintButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                    if (child.name == "PurchasedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }

        paintPurchaseButton.SetActive(false);
        paintPurchaseButtonGold.SetActive(false);
    }

    /// <summary>
    /// Reapplies the committed rim paint to the current rims and marks its button as both selected
    /// and purchased, clearing the markers on all other rim paint buttons.
    /// </summary>
    void SetPurchasedRimPaint()
    {
        ApplyRimPaint(vehicleRimPaint[currentVehicle]);
        selectedPaint = vehicleRimPaint[currentVehicle];
        for (int i = 0; i < rimPaintButtons.Length; i++)
        {
            foreach (Transform child in rimPaintButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
                if (child.name == "PurchasedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == selectedPaint)
            {
                foreach (Transform child in rimPaintButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                    if (child.name == "PurchasedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }

        rimPaintPurchaseButton.SetActive(false);
        rimPaintPurchaseButtonGold.SetActive(false);
    }

    /// <summary>
    /// With purchaseCar true, it tries to buy the current vehicle with cash. On success it marks
    /// the vehicle owned, saves it as current, saves its default rim and rim paint so Start reloads
    /// them, and then asks RatemeHandler to show unless IsDisabled reports true. In every case it
    /// finishes by syncing each PurchasedCar badge with ownedCars.
    /// </summary>
    public void SetPurchasedVehicles(bool purchaseCar = false)
    {
        if (purchaseCar == true)
        {
            if (GarageManager.instance.SpendMoney((int)vehiclePrices[currentVehicle].x) == true)
            {
                SoundManager.instance.PlayBoughtSound();
                ownedCars[currentVehicle] = true;
                PlayerPrefsHelper.SetBool("ownedCars" + currentVehicle, true);
                PlayerPrefsHelper.SetInt("currentVehicle", currentVehicle);
                // Writing the Inspector defaults as keys here means Start's HasKey checks find
                // values for this vehicle from now on.
                PlayerPrefsHelper.SetInt("vehicleRims" + currentVehicle, vehicleRims[currentVehicle]);
                PlayerPrefsHelper.SetInt("vehicleRimPaint" + currentVehicle, vehicleRimPaint[currentVehicle]);
                vehiclePurchaseButton.SetActive(false);
                vehiclePurchaseButtonGold.SetActive(false);
                AnalyticsHandler.instance.LogEvent("Item Purchased Cash", "Vehicle: " + vehicleNames[currentVehicle] + ", $" + ((int)vehiclePrices[currentVehicle].x).ToString());

                if (RatemeHandler.Instance.IsDisabled() == false)
                {
                    RatemeHandler.Instance.ShowNow();
                }
            }
        }

        for (int i = 0; i < vehicles.Length; i++)
        {
            foreach (Transform child in vehicleButtons[i].transform)
            {
                if (child.name == "PurchasedCar")
                {
                    if (ownedCars[i] == true)
                    {
                        child.gameObject.SetActive(true);
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gold counterpart of the purchase branch in SetPurchasedVehicles. Here the PurchasedCar
    /// badges are refreshed only when SpendGold succeeds.
    /// </summary>
    public void SetPurchasedVehiclesGold()
    {
        if (GarageManager.instance.SpendGold((int)vehiclePrices[currentVehicle].y) == true)
        {
            SoundManager.instance.PlayBoughtSound();
            ownedCars[currentVehicle] = true;
            PlayerPrefsHelper.SetBool("ownedCars" + currentVehicle, true);
            PlayerPrefsHelper.SetInt("currentVehicle", currentVehicle);
            PlayerPrefsHelper.SetInt("vehicleRims" + currentVehicle, vehicleRims[currentVehicle]);
            PlayerPrefsHelper.SetInt("vehicleRimPaint" + currentVehicle, vehicleRimPaint[currentVehicle]);
            vehiclePurchaseButton.SetActive(false);
            vehiclePurchaseButtonGold.SetActive(false);
            AnalyticsHandler.instance.LogEvent("Item Purchased Gold", "Vehicle: " + vehicleNames[currentVehicle] + ", " + ((int)vehiclePrices[currentVehicle].y).ToString() + " Gold");

            if (RatemeHandler.Instance.IsDisabled() == false)
            {
                RatemeHandler.Instance.ShowNow();
            }

            for (int i = 0; i < vehicles.Length; i++)
            {
                foreach (Transform child in vehicleButtons[i].transform)
                {
                    if (child.name == "PurchasedCar")
                    {
                        if (ownedCars[i] == true)
                        {
                            child.gameObject.SetActive(true);
                        }
                        else
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For an owned car, raises the preview bar of stat `stat` by 0.1, capped at 1, for example
    /// 0.95 becomes 1. It shows the upgrade buttons while any preview bar is ahead of its committed
    /// bar, and rewrites the cash and gold cost labels.
    /// </summary>
    public void IncreaseStat(int stat)
    {
        if (ownedCars[currentVehicle] == true)
        {
            SoundManager.instance.PlayButtonSwitchSound();

            float increaseAmount = vehicleStatIncreaseBar[stat].fillAmount + 0.1f;
            if (increaseAmount <= 1)
            {
                vehicleStatIncreaseBar[stat].fillAmount = increaseAmount;
            }
            else
            {
                vehicleStatIncreaseBar[stat].fillAmount = 1;
            }

            // Float fill amounts are compared directly, so any positive gap on any of the four
            // stats counts as a pending upgrade.
            if (vehicleStatIncreaseBar[0].fillAmount > vehicleStatBar[0].fillAmount ||
                vehicleStatIncreaseBar[1].fillAmount > vehicleStatBar[1].fillAmount ||
                vehicleStatIncreaseBar[2].fillAmount > vehicleStatBar[2].fillAmount ||
                vehicleStatIncreaseBar[3].fillAmount > vehicleStatBar[3].fillAmount)
            {
                vehicleUpgradeButton.SetActive(true);
                vehicleUpgradeButtonGold.SetActive(true);
            }
            else
            {
                vehicleUpgradeButton.SetActive(false);
                vehicleUpgradeButtonGold.SetActive(false);
            }

            foreach (Transform child in vehicleUpgradeButton.transform)
            {
                if (child.name == "Text")
                {
                    float upgradeCost = 0;
                    // Cost is the sum over the four stats of (preview minus committed) times that
                    // stat's price, times 10. For example, a gap of 0.2 on stat 0 with
                    // upgradePrices[0].x of 100 gives 0.2 × 100 × 10 = 200.
                    upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].x;
                    upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].x;
                    upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].x;
                    upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].x;
                    upgradeCost *= 10;
                    // Adding 0.5 before the int cast rounds to the nearest whole number, so float
                    // error such as 199.99 still shows as 200 rather than 199.
                    int cost = (int)(upgradeCost + 0.5f);
                    child.GetComponent<Text>().text = cost.ToString();
                }
            }

            // Gold
            foreach (Transform child in vehicleUpgradeButtonGold.transform)
            {
                if (child.name == "Text")
                {
                    float upgradeCost = 0;
                    upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].y;
                    upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].y;
                    upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].y;
                    upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].y;
                    upgradeCost *= 10;
                    int cost = (int)(upgradeCost + 0.5f);
                    child.GetComponent<Text>().text = cost.ToString();
                }
            }
        }
    }

    /// <summary>
    /// For an owned car, lowers the preview bar of stat `stat` by 0.1 but never below its committed
    /// value, so an upgrade preview can be undone but bought stats never drop. The cost labels are
    /// recomputed after the ownership check and read 0 when no bar is ahead.
    /// </summary>
    public void DecreaseStat(int stat)
    {
        if (ownedCars[currentVehicle] == true)
        {
            SoundManager.instance.PlayButtonSwitchSound();

            float increaseAmount = vehicleStatIncreaseBar[stat].fillAmount - 0.1f;
            // Example: committed 0.5 and preview 0.55 gives 0.45, which is below 0.5, so the
            // preview snaps back to 0.5.
            if (increaseAmount >= vehicleStatBar[stat].fillAmount)
            {
                vehicleStatIncreaseBar[stat].fillAmount = increaseAmount;
            }
            else
            {
                vehicleStatIncreaseBar[stat].fillAmount = vehicleStatBar[stat].fillAmount;
            }

            if (vehicleStatIncreaseBar[0].fillAmount > vehicleStatBar[0].fillAmount ||
                vehicleStatIncreaseBar[1].fillAmount > vehicleStatBar[1].fillAmount ||
                vehicleStatIncreaseBar[2].fillAmount > vehicleStatBar[2].fillAmount ||
                vehicleStatIncreaseBar[3].fillAmount > vehicleStatBar[3].fillAmount)
            {
                vehicleUpgradeButton.SetActive(true);
                vehicleUpgradeButtonGold.SetActive(true);
            }
            else
            {
                vehicleUpgradeButton.SetActive(false);
                vehicleUpgradeButtonGold.SetActive(false);
            }
        }

        foreach (Transform child in vehicleUpgradeButton.transform)
        {
            if (child.name == "Text")
            {
                float upgradeCost = 0;
                upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].x;
                upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].x;
                upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].x;
                upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].x;
                upgradeCost *= 10;
                int cost = (int)(upgradeCost + 0.5f);
                child.GetComponent<Text>().text = cost.ToString();
            }
        }

        // Gold
        foreach (Transform child in vehicleUpgradeButtonGold.transform)
        {
            if (child.name == "Text")
            {
                float upgradeCost = 0;
                upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].y;
                upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].y;
                upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].y;
                upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].y;
                upgradeCost *= 10;
                int cost = (int)(upgradeCost + 0.5f);
                child.GetComponent<Text>().text = cost.ToString();
            }
        }
    }

    /// <summary>
    /// Charges the pending upgrade cost in the chosen currency, worked out as in IncreaseStat. On
    /// success it copies each preview fill into both vehicleStats and the committed bar, saves all
    /// four stats under "vehicleStatsX/Y/Z/W" plus the vehicle index, and hides the upgrade
    /// buttons. If the spend call returns false, the stats and bars stay as they are.
    /// </summary>
    public void ApplyUpgrades(bool useGold = false)
    {
        if (useGold == false)
        {
            SoundManager.instance.PlayBoughtSound();
            float upgradeCost = 0;
            upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].x;
            upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].x;
            upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].x;
            upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].x;
            upgradeCost *= 10;
            if (GarageManager.instance.SpendMoney((int)(upgradeCost + 0.5f)) == true)
            {
                // The chained assignment reads the preview fill once and writes it to both the
                // committed bar and the stored stat, keeping the two equal.
                vehicleStats[currentVehicle].x = vehicleStatBar[0].fillAmount = vehicleStatIncreaseBar[0].fillAmount;
                vehicleStats[currentVehicle].y = vehicleStatBar[1].fillAmount = vehicleStatIncreaseBar[1].fillAmount;
                vehicleStats[currentVehicle].z = vehicleStatBar[2].fillAmount = vehicleStatIncreaseBar[2].fillAmount;
                vehicleStats[currentVehicle].w = vehicleStatBar[3].fillAmount = vehicleStatIncreaseBar[3].fillAmount;
                PlayerPrefsHelper.SetFloat("vehicleStatsX" + currentVehicle, vehicleStats[currentVehicle].x);
                PlayerPrefsHelper.SetFloat("vehicleStatsY" + currentVehicle, vehicleStats[currentVehicle].y);
                PlayerPrefsHelper.SetFloat("vehicleStatsZ" + currentVehicle, vehicleStats[currentVehicle].z);
                PlayerPrefsHelper.SetFloat("vehicleStatsW" + currentVehicle, vehicleStats[currentVehicle].w);
                vehicleUpgradeButton.SetActive(false);
                vehicleUpgradeButtonGold.SetActive(false);
                AnalyticsHandler.instance.LogEvent("Item Purchased Cash", "Vehicle: Performance Upgrades");
            }
        }
        else
        {
            float upgradeCost = 0;
            upgradeCost += (vehicleStatIncreaseBar[0].fillAmount - vehicleStatBar[0].fillAmount) * upgradePrices[0].y;
            upgradeCost += (vehicleStatIncreaseBar[1].fillAmount - vehicleStatBar[1].fillAmount) * upgradePrices[1].y;
            upgradeCost += (vehicleStatIncreaseBar[2].fillAmount - vehicleStatBar[2].fillAmount) * upgradePrices[2].y;
            upgradeCost += (vehicleStatIncreaseBar[3].fillAmount - vehicleStatBar[3].fillAmount) * upgradePrices[3].y;
            upgradeCost *= 10;
            if (GarageManager.instance.SpendGold((int)(upgradeCost + 0.5f)) == true)
            {
                vehicleStats[currentVehicle].x = vehicleStatBar[0].fillAmount = vehicleStatIncreaseBar[0].fillAmount;
                vehicleStats[currentVehicle].y = vehicleStatBar[1].fillAmount = vehicleStatIncreaseBar[1].fillAmount;
                vehicleStats[currentVehicle].z = vehicleStatBar[2].fillAmount = vehicleStatIncreaseBar[2].fillAmount;
                vehicleStats[currentVehicle].w = vehicleStatBar[3].fillAmount = vehicleStatIncreaseBar[3].fillAmount;
                PlayerPrefsHelper.SetFloat("vehicleStatsX" + currentVehicle, vehicleStats[currentVehicle].x);
                PlayerPrefsHelper.SetFloat("vehicleStatsY" + currentVehicle, vehicleStats[currentVehicle].y);
                PlayerPrefsHelper.SetFloat("vehicleStatsZ" + currentVehicle, vehicleStats[currentVehicle].z);
                PlayerPrefsHelper.SetFloat("vehicleStatsW" + currentVehicle, vehicleStats[currentVehicle].w);
                vehicleUpgradeButton.SetActive(false);
                vehicleUpgradeButtonGold.SetActive(false);
                AnalyticsHandler.instance.LogEvent("Item Purchased Gold", "Vehicle: Performance Upgrades");
            }
        }
    }

	/// <summary>
	/// Drives the scroll list of whichever canvas is active, checked in order vehicle, paint, rim,
	/// rim paint. StopMovement clears the current inertia, the position is nudged opposite the
	/// velocity (500 moves it by −0.005), and the new velocity lets the ScrollRect glide on. The
	/// Vector3 converts implicitly to the Vector2 that velocity takes.
	/// </summary>
	public void SetScrollVelocity(float velocity)
	{
        if (vehicleCanvas.activeSelf == true)
        {
            vehicleScrollSelect.StopMovement();
            vehicleScrollSelect.horizontalNormalizedPosition += velocity * -0.00001f;
            vehicleScrollSelect.velocity = new Vector3(velocity, 0);
        }
        else if (paintCanvas.activeSelf == true)
        {
            paintScrollSelect.StopMovement();
            paintScrollSelect.horizontalNormalizedPosition += velocity * -0.00001f;
            paintScrollSelect.velocity = new Vector3(velocity, 0);
        }
        else if (rimCanvas.activeSelf == true)
        {
            rimScrollSelect.StopMovement();
            rimScrollSelect.horizontalNormalizedPosition += velocity * -0.00001f;
            rimScrollSelect.velocity = new Vector3(velocity, 0);
        }
        else if (rimPaintCanvas.activeSelf == true)
        {
            rimPaintScrollSelect.StopMovement();
            rimPaintScrollSelect.horizontalNormalizedPosition += velocity * -0.00001f;
            rimPaintScrollSelect.velocity = new Vector3(velocity, 0);
        }
	}

    /// <summary>
    /// First restores the committed paint, rims and rim paint so any unbought preview is removed,
    /// then recolours the tab buttons and shows canvas `canvas`. For an unowned car only canvas 0
    /// is allowed, and for any other request neither the tabs nor the canvases change.
    /// </summary>
    public void SetCanvas(int canvas)
    {
        SetPurchasedPaint();
        SetPurchasedRims();
        SetPurchasedRimPaint();
        if (canvas == 0 || ownedCars[currentVehicle] == true)
        {
            // Only four tabs are handled. A canvas value outside 0 to 3 dims all of them and the
            // switch below does nothing.
            for (int i = 0; i < 4; i++)
            {
                if (canvas != i)
                {
                    vehiclePanelButtons[i].GetComponent<Image>().color = new Color(1,1,1,buttonAlpha);
                }
                else
                {
                    // The alpha is forced to 1 so the selected tab is fully opaque whatever alpha
                    // buttonSelectedColor was given in the Inspector.
                    buttonSelectedColor.a = 1;
                    vehiclePanelButtons[i].GetComponent<Image>().color = buttonSelectedColor;
                }
            }
        }
        switch (canvas)
        {
            case 0:
                // Each case only acts when its canvas is hidden, so tapping the tab already open
                // does not reset its scroll or preview state.
                if(vehicleCanvas.activeSelf == false)
                {
                    vehicleCanvas.SetActive(true);
                    paintCanvas.SetActive(false);
                    rimCanvas.SetActive(false);
                    rimPaintCanvas.SetActive(false);
                    ResetVehicleCanvas();
                }
                break;
            case 1:
                if(paintCanvas.activeSelf == false && ownedCars[currentVehicle] == true)
                {
                    vehicleCanvas.SetActive(false);
                    paintCanvas.SetActive(true);
                    rimCanvas.SetActive(false);
                    rimPaintCanvas.SetActive(false);
                    ResetPaintCanvas();
                }
                break;
            case 2:
                if(rimCanvas.activeSelf == false && ownedCars[currentVehicle] == true)
                {
                    vehicleCanvas.SetActive(false);
                    paintCanvas.SetActive(false);
                    rimCanvas.SetActive(true);
                    rimPaintCanvas.SetActive(false);
                    ResetRimCanvas();
                }
                break;
            case 3:
                if(rimPaintCanvas.activeSelf == false && ownedCars[currentVehicle] == true)
                {
                    vehicleCanvas.SetActive(false);
                    paintCanvas.SetActive(false);
                    rimCanvas.SetActive(false);
                    rimPaintCanvas.SetActive(true);
                    ResetRimPaintCanvas();
                }
                break;
        }
    }

    /// <summary>
    /// Scrolls the vehicle list to the start and sets every preview bar back to its committed
    /// value, so a pending upgrade is dropped when returning to this canvas.
    /// </summary>
    void ResetVehicleCanvas()
    {
        vehicleScrollSelect.horizontalNormalizedPosition = 0;
        vehicleStatIncreaseBar[0].fillAmount = vehicleStatBar[0].fillAmount;
        vehicleStatIncreaseBar[1].fillAmount = vehicleStatBar[1].fillAmount;
        vehicleStatIncreaseBar[2].fillAmount = vehicleStatBar[2].fillAmount;
        vehicleStatIncreaseBar[3].fillAmount = vehicleStatBar[3].fillAmount;
        vehicleUpgradeButton.SetActive(false);
        vehicleUpgradeButtonGold.SetActive(false);
    }

    /// <summary>
    /// Resets the paint list and recolours the swatches, because each vehicle has its own material
    /// set.
    /// </summary>
    void ResetPaintCanvas()
    {
        paintScrollSelect.horizontalNormalizedPosition = 0;
        selectedPaint = vehiclePaint[currentVehicle];
        SetPaintColors();
    }

    /// <summary>
    /// SetCanvas has already called SetPurchasedRims just before this, so the committed rims are
    /// rebuilt a second time here.
    /// </summary>
    void ResetRimCanvas()
    {
        rimScrollSelect.horizontalNormalizedPosition = 0;
        SetPurchasedRims();
    }

    /// <summary>
    /// Swatch colours come from the bought rim's material set, so they are refreshed every time the
    /// canvas opens.
    /// </summary>
    void ResetRimPaintCanvas()
    {
        rimPaintScrollSelect.horizontalNormalizedPosition = 0;
        selectedRimPaint = vehicleRimPaint[currentVehicle];
        SetRimPaintColors();
    }

    /// <summary>
    /// Rebuilds the committed rim on every "Wheel…" transform of the current vehicle, marks its
    /// button as selected and purchased, and then reapplies the committed rim paint. previousRim is
    /// taken from vehicleRims in the same statement, so the comparison below is true and the
    /// purchase buttons end up hidden.
    /// </summary>
    void SetPurchasedRims()
    {
        int previousRim = selectedRim = vehicleRims[currentVehicle];

        for (int i = 0; i < rimButtons.Length; i++)
        {
            foreach (Transform child in rimButtons[i].transform)
            {
                if (child.name == "SelectedItem")
                {
                    child.gameObject.SetActive(false);
                }
                if (child.name == "PurchasedItem")
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (i == selectedRim)
            {
                Transform[] allChildren = vehicles[currentVehicle].transform.GetComponentsInChildren<Transform>();
                foreach (Transform child in allChildren)
                {
                    if (child.name.StartsWith("Wheel"))
                    {
                        foreach (Transform wheel in child)
                        {
                            Destroy(wheel.gameObject);
                        }

                        GameObject newRimsParent = Instantiate(rims[selectedRim]);
                        newRimsParent.transform.parent = child;
                        newRimsParent.transform.localPosition = Vector3.zero;
                        newRimsParent.transform.localEulerAngles = Vector3.zero;
                        newRimsParent.transform.localScale *= wheelScale[currentVehicle];
                    }
                }

                if (vehicleRims[currentVehicle] == previousRim)
                {
                    rimPurchaseButton.SetActive(false);
                    rimPurchaseButtonGold.SetActive(false);
                }
                else
                {
                    rimPurchaseButton.SetActive(true);
                    rimPurchaseButtonGold.SetActive(true);
                }

                foreach (Transform child in rimButtons[i].transform)
                {
                    if (child.name == "SelectedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                    if (child.name == "PurchasedItem")
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }

        // Runs after the loop so the paint uses rimMaterials[selectedRim], where selectedRim is
        // now the committed rim.
        ApplyRimPaint(vehicleRimPaint[currentVehicle]);
    }

    /// <summary>
    /// Colours the two swatch halves on each paint button from the matching material of the current
    /// vehicle. One-colour shaders fill both halves with _Color, and two-colour shaders put _Color
    /// on the left and _Color2 on the right. Materials with any other shader leave their button
    /// unchanged. paintButtons needs at least as many entries as the vehicle has materials.
    /// </summary>
    void SetPaintColors()
    {
        for (int i = 0; i < vehicleMaterials[currentVehicle].materialArray.Length; i++)
        {
            if (vehicleMaterials[currentVehicle].materialArray[i].shader.name == shaderName1Color)
            {
                Image[] paintColors = paintButtons[i].transform.GetComponentsInChildren<Image>();
                foreach (Image child in paintColors)
                {
                    if (child.gameObject.name == "PaintColorRight" || child.gameObject.name == "PaintColorLeft")
                    {
                        child.color = vehicleMaterials[currentVehicle].materialArray[i].GetColor("_Color");
                    }
                }
            }
            else if (vehicleMaterials[currentVehicle].materialArray[i].shader.name == shaderName2Color)
            {
                Image[] paintColors = paintButtons[i].transform.GetComponentsInChildren<Image>();
                foreach (Image child in paintColors)
                {
                    if (child.gameObject.name == "PaintColorLeft")
                    {
                        child.color = vehicleMaterials[currentVehicle].materialArray[i].GetColor("_Color");
                    }
                    else if (child.gameObject.name == "PaintColorRight")
                    {
                        child.color = vehicleMaterials[currentVehicle].materialArray[i].GetColor("_Color2");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same swatch logic for the rim paint buttons, using the material set of the rim bought for
    /// the current vehicle (vehicleRims), not the rim being previewed.
    /// </summary>
    void SetRimPaintColors()
    {
        for (int i = 0; i < rimMaterials[vehicleRims[currentVehicle]].materialArray.Length; i++)
        {
            if (rimMaterials[vehicleRims[currentVehicle]].materialArray[i].shader.name == shaderName1Color)
            {
                Image[] paintColors = rimPaintButtons[i].transform.GetComponentsInChildren<Image>();
                foreach (Image child in paintColors)
                {
                    if (child.gameObject.name == "PaintColorRight" || child.gameObject.name == "PaintColorLeft")
                    {
                        child.color = rimMaterials[vehicleRims[currentVehicle]].materialArray[i].GetColor("_Color");
                    }
                }
            }
            else if (rimMaterials[vehicleRims[currentVehicle]].materialArray[i].shader.name == shaderName2Color)
            {
                Image[] paintColors = rimPaintButtons[i].transform.GetComponentsInChildren<Image>();
                foreach (Image child in paintColors)
                {
                    if (child.gameObject.name == "PaintColorLeft")
                    {
                        child.color = rimMaterials[vehicleRims[currentVehicle]].materialArray[i].GetColor("_Color");
                    }
                    else if (child.gameObject.name == "PaintColorRight")
                    {
                        child.color = rimMaterials[vehicleRims[currentVehicle]].materialArray[i].GetColor("_Color2");
                    }
                }
            }
        }
    }
}
