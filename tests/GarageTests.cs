// The garage's jobs, run as the example runs them: the example's scene, then the panel's taps.
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Rateme;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// Captures everything the scene writes to the console, so tests can check sound, purchase and
    /// rate-prompt messages as text.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly GarageVehiclePanel panel;

    /// <summary>
    /// xUnit builds a fresh instance for each test, so this constructor runs once per test and each
    /// test gets its own scene.
    /// </summary>
    public GarageTests()
    {
        // Wipes saved prefs first so ownership, paint and stats saved by an earlier test never
        // leak into this one's scene.
        PlayerPrefs.DeleteAll();
        Console.SetOut(log);
        // Built after the prefs are wiped, so the scene opens with nothing owned and car 0
        // current.
        panel = GarageScene.Build();
    }

    /// <summary>
    /// Reads the static GarageManager.instance, which points at the manager of the scene built most
    /// recently.
    /// </summary>
    static GarageManager Purse => GarageManager.instance;

    /// <summary>
    /// GameObject.Find skips inactive objects, so this throws on a hidden button; tests that expect
    /// a hidden button assert Find returns null instead.
    /// </summary>
    static string PriceOn(string button) => GameObject.Find(button).transform.GetComponentsInChildren<Text>()[0].text;

    /// <summary>
    /// Checks activeSelf on the marker child itself, so a marker counts even when its button's
    /// parents are inactive.
    /// </summary>
    static bool Marked(GameObject button, string marker) =>
        button.transform.GetComponentsInChildren<Transform>().Any(child => child.name == marker && child.gameObject.activeSelf);

    /// <summary>
    /// First throws if the swatch has no Image with that name.
    /// </summary>
    static Color Half(GameObject swatch, string side) => swatch.transform.GetComponentsInChildren<Image>().First(half => half.name == side).color;

    /// <summary>
    /// GetComponentsInChildren lists the car's own body renderer first; skipping it leaves only the
    /// wheel renderers.
    /// </summary>
    static Renderer[] Rims(GameObject car) => car.transform.GetComponentsInChildren<Renderer>().Skip(1).ToArray();

    [Fact]
    public void OpeningShowsWhatAnotherGarageBoughtAndSaved()
    {
        // At this point car 0 is current, so the gold buy is for car 0; the pickup is then
        // selected and bought with cash.
        panel.SetPurchasedVehiclesGold();
        panel.OnSelect(1);
        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(1);
        panel.OnSelectPaint(2);
        panel.PurchasePaint();
        panel.SetCanvas(2);
        panel.OnSelectRim(1);
        panel.PurchaseRims();
        panel.SetCanvas(3);
        panel.OnSelectRimPaint(2);
        panel.PurchaseRimPaint();
        panel.SetCanvas(0);
        // Raises the pickup's fourth stat one step, from 0.5 (the value the browsing test shows)
        // to 0.6, which the reopened scene must still show.
        panel.IncreaseStat(3);
        panel.ApplyUpgrades();

        // The second build reads only what the first left in PlayerPrefs, so every assertion below
        // checks what was saved.
        GarageVehiclePanel reopened = GarageScene.Build();

        Assert.Equal("Pickup", GameObject.Find("CarNameText").GetComponent<Text>().text);
        Assert.True(reopened.vehicleCanvas.activeSelf);
        Assert.False(reopened.paintCanvas.activeSelf || reopened.rimCanvas.activeSelf || reopened.rimPaintCanvas.activeSelf);
        Assert.False(reopened.vehicles[0].activeSelf);
        Assert.Equal("BlackAndYellow", reopened.vehicles[1].GetComponent<Renderer>().material.name);
        Assert.Equal(4, Rims(reopened.vehicles[1]).Count(rim => rim.name == "RimClassic(Clone)" && rim.material.name == "GoldAndBlack"));
        Assert.Equal(0.6f, reopened.vehicleStatBar[3].fillAmount, 3);
        Assert.True(Marked(reopened.vehicleButtons[0], "PurchasedCar") && Marked(reopened.vehicleButtons[1], "PurchasedCar"));
        Assert.False(Marked(reopened.vehicleButtons[2], "PurchasedCar"));
    }

    [Fact]
    public void ClosingDropsPreviewsAndHidesTheCars()
    {
        // Buys car 0 so the paint and rim tabs will open; the previews below are chosen but never
        // bought.
        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(1);
        panel.OnSelectPaint(1);
        panel.SetCanvas(2);
        panel.OnSelectRim(1);
        panel.vehicleScrollSelect.horizontalNormalizedPosition = 0.5f;

        // Deactivating the panel is the close; the asserts expect unbought previews reverted to
        // the saved red paint and sport rims, the first tab shown and the scroll reset.
        panel.gameObject.SetActive(false);

        Assert.Equal("Red", panel.vehicles[0].GetComponent<Renderer>().material.name);
        Assert.All(Rims(panel.vehicles[0]), rim => Assert.Equal("RimSport(Clone)", rim.name));
        Assert.True(panel.vehicleCanvas.activeSelf);
        Assert.False(panel.rimCanvas.activeSelf);
        Assert.Equal(0, panel.vehicleScrollSelect.horizontalNormalizedPosition);
        Assert.False(panel.carParent.activeSelf);
        panel.gameObject.SetActive(true);
        Assert.True(panel.carParent.activeSelf);
    }

    [Fact]
    public void BrowsingShowsTheCarItsStatsAndPriceOrSavesItWhenOwned()
    {
        panel.SetPurchasedVehiclesGold();
        // The pickup is not owned, so its price shows and currentVehicle stays 0 rather than being
        // saved as 1.
        panel.OnSelect(1);

        Assert.Equal(new[] { false, true, false }, panel.vehicles.Select(car => car.activeSelf));
        Assert.Equal("Pickup", GameObject.Find("CarNameText").GetComponent<Text>().text);
        Assert.Equal(new[] { 0.4f, 0.3f, 0.7f, 0.5f }, panel.vehicleStatBar.Select(bar => bar.fillAmount));
        Assert.True(Marked(panel.vehicleButtons[1], "SelectedCar"));
        Assert.False(Marked(panel.vehicleButtons[0], "SelectedCar"));
        Assert.Equal("12000", PriceOn("ButtonPurchaseCar"));
        Assert.Equal("25", PriceOn("ButtonPurchaseCarGold"));
        Assert.Equal(0, PlayerPrefs.GetInt("currentVehicle"));

        // Money starts at 20000, enough for the pickup's 12000, so this buys the selected pickup.
        panel.SetPurchasedVehicles(true);
        // Car 0 was bought with gold at the start, so selecting it hides the buy button and saves
        // it as current.
        panel.OnSelect(0);
        Assert.Null(GameObject.Find("ButtonPurchaseCar"));
        Assert.Equal(0, PlayerPrefs.GetInt("currentVehicle"));
    }

    [Fact]
    public void BuyingAVehicleWithCashOrGold()
    {
        // Coupe costs 5000 of the starting 20000 and the pickup 25 of the starting 50 gold, giving
        // the 15000 and 25 checked below.
        panel.SetPurchasedVehicles(true);
        panel.OnSelect(1);
        panel.SetPurchasedVehiclesGold();

        Assert.Equal(15000, Purse.money);
        Assert.Equal(25, Purse.gold);
        Assert.True(PlayerPrefsHelper.GetBool("ownedCars0", false) && PlayerPrefsHelper.GetBool("ownedCars1", false));
        Assert.True(Marked(panel.vehicleButtons[0], "PurchasedCar") && Marked(panel.vehicleButtons[1], "PurchasedCar"));
        Assert.Null(GameObject.Find("ButtonPurchaseCar"));
        Assert.Null(GameObject.Find("ButtonPurchaseCarGold"));
        Assert.Contains("Sound: Bought", log.ToString());
        Assert.Contains("Item Purchased Cash - Vehicle: Coupe, $5000", log.ToString());
        Assert.Contains("Item Purchased Gold - Vehicle: Pickup, 25 Gold", log.ToString());
        // Splitting on the prompt gives three pieces, so it was printed exactly twice, once per
        // vehicle bought.
        Assert.Equal(3, log.ToString().Split("Rate this game?").Length);
    }

    [Fact]
    public void TabsColourTheirButtonsAndFillTheSwatches()
    {
        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(1);

        Assert.True(panel.paintCanvas.activeSelf);
        Assert.False(panel.vehicleCanvas.activeSelf);
        // Unselected tabs are white with buttonAlpha as alpha; the selected tab is (1, 0.8, 0, 1).
        Color white = new Color(1, 1, 1, panel.buttonAlpha), selected = new Color(1, 0.8f, 0, 1);
        Assert.Equal(new[] { white, selected, white, white }, panel.vehiclePanelButtons.Select(tab => tab.GetComponent<Image>().color));
        Material red = panel.vehicleMaterials[0].materialArray[0], twoTone = panel.vehicleMaterials[0].materialArray[2];
        // A one-colour paint fills both halves with _Color; a two-tone one puts _Color left and
        // _Color2 right.
        Assert.Equal(red.GetColor("_Color"), Half(panel.paintButtons[0], "PaintColorLeft"));
        Assert.Equal(red.GetColor("_Color"), Half(panel.paintButtons[0], "PaintColorRight"));
        Assert.Equal(twoTone.GetColor("_Color"), Half(panel.paintButtons[2], "PaintColorLeft"));
        Assert.Equal(twoTone.GetColor("_Color2"), Half(panel.paintButtons[2], "PaintColorRight"));

        panel.SetCanvas(3);
        Material rimTwoTone = panel.rimMaterials[0].materialArray[2];
        Assert.True(panel.rimPaintCanvas.activeSelf);
        Assert.Equal(rimTwoTone.GetColor("_Color2"), Half(panel.rimPaintButtons[2], "PaintColorRight"));
    }

    [Fact]
    public void PaintingPreviewsThenBuysWithGoldOrCash()
    {
        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(1);
        panel.OnSelectPaint(2);

        // Same, not Equal: the preview assigns the shared material itself, not a copy.
        Assert.Same(panel.vehicleMaterials[0].materialArray[2], panel.vehicles[0].GetComponent<Renderer>().material);
        Assert.True(Marked(panel.paintButtons[2], "SelectedItem"));
        Assert.False(Marked(panel.paintButtons[0], "SelectedItem"));
        Assert.Equal("1500", PriceOn("ButtonPurchasePaint"));
        Assert.Equal("4", PriceOn("ButtonPurchasePaintGold"));

        // Gold goes 50 - 4 = 46.
        panel.PurchasePaint(true);
        Assert.Equal(46, Purse.gold);
        Assert.Equal(2, PlayerPrefs.GetInt("vehiclePaint0"));
        Assert.True(Marked(panel.paintButtons[2], "PurchasedItem"));
        Assert.Null(GameObject.Find("ButtonPurchasePaint"));
        Assert.Contains("Item Purchased Gold - Vehicle: Paint, 4 Gold", log.ToString());

        panel.OnSelectPaint(1);
        panel.PurchasePaint(false);
        // The test expects 14200, from the 15000 left after the coupe.
        Assert.Equal(14200, Purse.money);
        Assert.Equal(1, PlayerPrefs.GetInt("vehiclePaint0"));
    }

    [Fact]
    public void RimsReplaceEveryWheelsModelThenAreBought()
    {
        panel.OnSelect(1);
        // Buys the pickup with 25 gold, so the rims are later paid in cash from the untouched
        // 20000: 20000 - 2000 = 18000.
        panel.SetPurchasedVehiclesGold();
        panel.SetCanvas(2);
        panel.OnSelectRim(1);

        Renderer[] rims = Rims(panel.vehicles[1]);
        Assert.Equal(4, rims.Length);
        Assert.All(rims, rim => Assert.Equal("RimClassic(Clone)", rim.name));
        Assert.All(rims, rim => Assert.Equal(1.2f, rim.transform.localScale.x, 3));
        // Each of the four wheels gets the first material of rim set 1.
        Assert.All(rims, rim => Assert.Same(panel.rimMaterials[1].materialArray[0], rim.material));
        Assert.Equal("2000", PriceOn("ButtonPurchaseRims"));

        panel.PurchaseRims(false);
        Assert.Equal(18000, Purse.money);
        Assert.Equal(1, PlayerPrefs.GetInt("vehicleRims1"));
    }

    [Fact]
    public void RimPaintColoursEveryRimThenIsBought()
    {
        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(3);
        panel.OnSelectRimPaint(1);

        Assert.All(Rims(panel.vehicles[0]), rim => Assert.Same(panel.rimMaterials[0].materialArray[1], rim.material));
        Assert.Equal("1", PriceOn("ButtonPurchaseRimPaintGold"));

        // Gold goes 50 - 1 = 49.
        panel.PurchaseRimPaint(true);
        Assert.Equal(49, Purse.gold);
        Assert.Equal(1, PlayerPrefs.GetInt("vehicleRimPaint0"));
    }

    [Fact]
    public void PlanningAnUpgradeShowsItsCost()
    {
        panel.SetPurchasedVehicles(true);
        panel.IncreaseStat(1);

        // Planning moves only the increase bar, 0.5 to 0.6; the stat bar stays at 0.5 until
        // bought.
        Assert.Equal(0.6f, panel.vehicleStatIncreaseBar[1].fillAmount, 3);
        Assert.Equal(0.5f, panel.vehicleStatBar[1].fillAmount, 3);
        Assert.Equal("150", PriceOn("ButtonPurchaseUpgrades"));
        Assert.Equal("2", PriceOn("ButtonPurchaseUpgradesGold"));
        Assert.Contains("Sound: ButtonSwitch", log.ToString());

        panel.DecreaseStat(1);
        Assert.Equal(0.5f, panel.vehicleStatIncreaseBar[1].fillAmount, 3);
        // With no step planned, the upgrade buy button is hidden again.
        Assert.Null(GameObject.Find("ButtonPurchaseUpgrades"));
    }

    [Fact]
    public void BuyingUpgradesSpendsTheCostShown()
    {
        panel.SetPurchasedVehiclesGold();
        panel.IncreaseStat(0);
        // Reads the price off the button, so the test checks that the cost shown equals the cost
        // taken.
        int shown = int.Parse(PriceOn("ButtonPurchaseUpgrades"));

        panel.ApplyUpgrades(false);
        Assert.Equal(20000 - shown, Purse.money);
        // Stat 0 is stored as x of vehicleStats and saved as vehicleStatsX0; stat 2 maps to z and
        // vehicleStatsZ0.
        Assert.Equal(0.4f, panel.vehicleStats[0].x, 3);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("vehicleStatsX0"), 3);
        Assert.Null(GameObject.Find("ButtonPurchaseUpgrades"));
        Assert.Contains("Item Purchased Cash - Vehicle: Performance Upgrades", log.ToString());

        panel.IncreaseStat(2);
        int shownGold = int.Parse(PriceOn("ButtonPurchaseUpgradesGold"));
        panel.ApplyUpgrades(true);
        // The test expects 40 gold left after the car's gold purchase at the start, less the shown
        // upgrade price.
        Assert.Equal(40 - shownGold, Purse.gold);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("vehicleStatsZ0"), 3);
    }

    [Fact]
    public void ScrollingMovesTheActiveTabsList()
    {
        // Trace: 300 gives a position of -0.003 and -200 gives 0.002, a shift of minus velocity
        // times 0.00001, with velocity stored as (v, 0).
        panel.SetScrollVelocity(300);
        Assert.Equal(-0.003f, panel.vehicleScrollSelect.horizontalNormalizedPosition, 5);
        Assert.Equal(new Vector2(300, 0), panel.vehicleScrollSelect.velocity);

        panel.SetPurchasedVehicles(true);
        panel.SetCanvas(1);
        panel.SetScrollVelocity(-200);
        Assert.Equal(0.002f, panel.paintScrollSelect.horizontalNormalizedPosition, 5);
        // Only the active tab's list moves; the vehicle list keeps its earlier -0.003.
        Assert.Equal(-0.003f, panel.vehicleScrollSelect.horizontalNormalizedPosition, 5);
    }

    [Fact]
    public void CentringMovesTheObjectToTheMiddleOfTheReference()
    {
        // The Center object is expected at the centre of car 0's body renderer bounds.
        Assert.Equal(panel.vehicles[0].GetComponent<Renderer>().bounds.center, GameObject.Find("Center").transform.position);
    }

    [Fact]
    public void TooLittleMoneyOrGoldBuysAndSavesNothing()
    {
        // The only purchase that succeeds: car 0 for 5000 while money is still full; every later
        // buy fails.
        panel.SetPurchasedVehicles(true);
        Purse.money = 100;
        Purse.gold = 0;
        panel.OnSelect(2);
        panel.SetPurchasedVehicles(true);
        panel.SetPurchasedVehiclesGold();
        panel.OnSelect(0);
        panel.SetCanvas(1);
        panel.OnSelectPaint(2);
        panel.PurchasePaint(false);
        panel.PurchasePaint(true);
        panel.SetCanvas(2);
        panel.OnSelectRim(1);
        panel.PurchaseRims(false);
        panel.PurchaseRims(true);
        panel.SetCanvas(3);
        panel.OnSelectRimPaint(2);
        panel.PurchaseRimPaint(false);
        panel.PurchaseRimPaint(true);
        panel.SetCanvas(0);
        panel.IncreaseStat(0);
        panel.IncreaseStat(0);
        panel.ApplyUpgrades(false);
        panel.ApplyUpgrades(true);

        Assert.Equal(100, Purse.money);
        Assert.Equal(0, Purse.gold);
        // Car 2 is neither marked owned in memory nor given a prefs key.
        Assert.False(panel.ownedCars[2] || PlayerPrefs.HasKey("ownedCars2"));
        // GetInt returns 0 for absent keys, so this passes whether the keys were never written or
        // written as 0.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { "vehiclePaint0", "vehicleRims0", "vehicleRimPaint0" }.Select(key => PlayerPrefs.GetInt(key)));
        Assert.False(PlayerPrefs.HasKey("vehicleStatsX0"));
        // Two pieces means exactly one purchase line, the car bought at the start.
        Assert.Equal(2, log.ToString().Split("Item Purchased").Length);
    }

    [Fact]
    public void CustomisingTabsStayShutForACarNotOwned()
    {
        // Car 0 is not owned, so each customising tab is refused and the vehicle tab stays open.
        panel.SetCanvas(1);
        panel.SetCanvas(2);
        panel.SetCanvas(3);

        Assert.True(panel.vehicleCanvas.activeSelf);
        Assert.False(panel.paintCanvas.activeSelf || panel.rimCanvas.activeSelf || panel.rimPaintCanvas.activeSelf);
    }

    [Fact]
    public void UpgradeBarsStayBetweenTheStatAndOneOnOwnedCarsOnly()
    {
        panel.IncreaseStat(3);
        // 0.6 here is car 0's own fourth stat: the increase on an unowned car changed nothing, as
        // the later floor of 0.6 confirms.
        Assert.Equal(0.6f, panel.vehicleStatIncreaseBar[3].fillAmount, 3);

        panel.SetPurchasedVehicles(true);
        // From 0.6, four steps reach 1 and the fifth is capped.
        for (int i = 0; i < 5; i++)
        {
            panel.IncreaseStat(3);
        }
        Assert.Equal(1f, panel.vehicleStatIncreaseBar[3].fillAmount);
        // Four steps return to 0.6; the last two stop at the stat, leaving nothing to buy.
        for (int i = 0; i < 6; i++)
        {
            panel.DecreaseStat(3);
        }
        Assert.Equal(0.6f, panel.vehicleStatIncreaseBar[3].fillAmount);
        Assert.Null(GameObject.Find("ButtonPurchaseUpgradesGold"));
    }

    [Fact]
    public void RatePromptIsSkippedOnceThePlayerSaysNever()
    {
        // Sets the RatemeDisabled pref before the purchase, so the purchase skips the prompt.
        RatemeHandler.Instance.DontAskAgain();
        panel.SetPurchasedVehicles(true);

        Assert.DoesNotContain("Rate this game?", log.ToString());
    }
}
