/*
 * Runs an upgrade screen for soldier parts and turret parts. OnEnable reloads coins, rank and
 * stored part levels from UserDB, and up/down clicks then stage level changes and reserve coins in
 * memory. BackToMainMenu is the only method that writes anything back: it deducts the reserved
 * coins, stores the staged levels, saves the turret sliders and calls Save. Start wires the click
 * handlers to the UIUpgradeLevel widgets, and the Show methods swap which of three panels is
 * active through currentTab.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
	[SerializeField] private UISprite uiBadge;
	[SerializeField] private UILabel uiCoins;
	private int coinsAmount = 0;
	/// <summary>
	/// Coins reserved by staged upgrades; the label always shows coinsAmount minus this, and every
	/// up/down handler keeps the two in step.
	/// </summary>
	private int coinsSpending = 0;

	// Soldier's caps properties
	[SerializeField] private UILabel uiRankName;
	[SerializeField] private UISprite uiLevel;
	[SerializeField] private UILabel uiUpgradeCost;
	[SerializeField] private UIUpgradeLevel uiHP;
	[SerializeField] private UIUpgradeLevel uiPower;
	[SerializeField] private UIUpgradeLevel uiSkill;
	[SerializeField] private UIUpgradeLevel uiShield;
	private float maxLevel = 10;
	/// <summary>
	/// Stored levels as fractions of the max level: with a max of 10 and a stored value of 3, the
	/// field holds 0.3.
	/// </summary>
	private float level = 0.0f;
	private float hpLevel = 0.0f;
	private float pwLevel = 0.0f;
	private float skLevel = 0.0f;
	private float shLevel = 0.0f;
	/// <summary>
	/// Staged levels start equal to the stored ones and move in steps of 1/maxLevel; a down click
	/// cannot take them below the stored level, so only staged steps can be undone.
	/// </summary>
	private float tmphpLevel = 0.0f;
	private float tmppwLevel = 0.0f;
	private float tmpskLevel = 0.0f;
	private float tmpshLevel = 0.0f;
	private int upgradeCost = 0;
	
	// Turret properties
	[SerializeField] private UISlider uiHorizental;
	[SerializeField] private UISlider uiVertical;
	[SerializeField] private UILabel uiTurretUpgradeCost;
	[SerializeField] private UIUpgradeLevel uiSR;
	[SerializeField] private UIUpgradeLevel uiSP;
	[SerializeField] private UIUpgradeLevel uiRC;
	[SerializeField] private UIUpgradeLevel uiML;
	private float turretMaxLevel = 10;
	private float srLevel = 0.0f;
	private float spLevel = 0.0f;
	private float rcLevel = 0.0f;
	private float mlLevel = 0.0f;
	private float tmpsrLevel = 0.0f;
	private float tmpspLevel = 0.0f;
	private float tmprcLevel = 0.0f;
	private float tmpmlLevel = 0.0f;
	private int turretUpgradeCost = 0;
	
	[SerializeField] private GameObject soldierCaps;
	[SerializeField] private GameObject turret;
	[SerializeField] private GameObject more;
	/// <summary>
	/// Null until the first ShowSoldierCaps or Start; ShowTurret and ShowMore dereference it
	/// without a check.
	/// </summary>
	private GameObject currentTab;
	
	private void InitProfile()
	{
		DataDB DATA = UserDB.Get("LVL");
		coinsAmount = UserDB.GetCoins();
		coinsSpending = 0;
		uiCoins.text = coinsAmount.ToString();
		
		if(DATA.value > 0)
		{
			// Rank 1 maps to the first grade name, hence the minus one; a rank of 0 or less clears
			// the badge.
			uiBadge.spriteName = UserDB.AirForceGrade[DATA.value-1];	
		}
		else 
		{
			uiBadge.spriteName = string.Empty;
		}
	}
	
	private void InitializeSoldierTab()
	{
		// maxLevel is a float, so value/maxLevel and 1/maxLevel give fractions rather than integer
		// division.
		maxLevel = UserDB.MaxLevel;
		// Initialize and set Level 
		DataDB tmpLVL = UserDB.Get("LVL");
		DataDB tmpHP = UserDB.Get("HP");
		DataDB tmpPW = UserDB.Get("PW");
		DataDB tmpSK = UserDB.Get("SK");
		DataDB tmpSH = UserDB.Get("SH");

		// The rank fraction also drives turret pricing, so this must run before InitializeTurret,
		// as OnEnable orders it.
		level = tmpLVL.value/maxLevel;
		tmphpLevel = hpLevel = tmpHP.value/maxLevel;
		tmppwLevel = pwLevel = tmpPW.value/maxLevel;
		tmpskLevel = skLevel = tmpSK.value/maxLevel;
		tmpshLevel = shLevel = tmpSH.value/maxLevel;
		
		// As in InitProfile, a LVL value of 0 shows no rank instead of indexing -1.
		uiRankName.text = tmpLVL.value > 0 ? UserDB.AirForceGrade[tmpLVL.value-1] : string.Empty;
		uiLevel.fillAmount = level;
		
		uiHP.SetTitle(tmpHP.longText);
		uiPower.SetTitle(tmpPW.longText);
		uiSkill.SetTitle(tmpSK.longText);
		uiShield.SetTitle(tmpSH.longText);
		
		uiHP.SetLevel(hpLevel);
		uiPower.SetLevel(pwLevel);
		uiSkill.SetLevel(skLevel);
		uiShield.SetLevel(shLevel);
		
		// Update upgrade cost
		UpdateUpgradeCost();
	}
	
	/// <summary>
	/// Prices the next soldier step from staged levels only, so stepping back restores the earlier
	/// price. The base is 1000 times the rank fraction: rank 2 of 10 gives 200.
	/// </summary>
	private void UpdateUpgradeCost()
	{
		float avgLevel = (tmphpLevel+tmppwLevel+tmpskLevel+tmpshLevel)/4.0f;
		upgradeCost = (int)(1000.0f*level);
		
		// If total of parts upgrade more than the current level then longger one
		// to upgrade
		if(avgLevel > level)
		{
			// Once the staged average passes the rank, the price becomes 100 times its truncated
			// tenths: an average of 0.45 gives 100*4 = 400.
			upgradeCost = 100*(int)(avgLevel*10);
		} 
		
		uiUpgradeCost.text = "x" + upgradeCost.ToString() + "/Upgrade";
	}
	
	/// <summary>
	/// Steps back first, so the price that UpdateUpgradeCost gives is the one the undone step
	/// cost, and refunds that.
	/// </summary>
	private void HPDownClick()
	{
		
		if(tmphpLevel > hpLevel)
		{
			tmphpLevel -= 1/maxLevel;
			uiHP.SetLevelBack(tmphpLevel);
			UpdateUpgradeCost();
			coinsSpending -= upgradeCost;
			uiCoins.text = (coinsAmount-coinsSpending).ToString();
		}

	}
	
	/// <summary>
	/// Charges the price currently shown, then raises the staged level and recomputes, so the label
	/// always shows what the next click costs.
	/// </summary>
	private void HPUpClick()
	{
		// Both checks use remaining coins rather than coinsAmount, so earlier staged spending
		// limits later clicks; the cap of 1.0 is the max level.
		if( coinsAmount-coinsSpending >= upgradeCost && tmphpLevel < 1.0f)
		{
			coinsSpending += upgradeCost;
			uiCoins.text = (coinsAmount-coinsSpending).ToString();
			tmphpLevel += 1/maxLevel;
			uiHP.SetLevelBack(tmphpLevel);
			UpdateUpgradeCost();
		}
	}
	
	private void PWDownClick()
	{
		
		if(tmppwLevel > pwLevel)
		{
			tmppwLevel -= 1/maxLevel;	uiPower.SetLevelBack(tmppwLevel);	UpdateUpgradeCost();	coinsSpending -= upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();		}
	}
	
	private void PWUpClick()
	{
		if( coinsAmount-coinsSpending >= upgradeCost && tmppwLevel < 1.0f)
		{
			coinsSpending += upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();	tmppwLevel += 1/maxLevel;	uiPower.SetLevelBack(tmppwLevel);	UpdateUpgradeCost();		}
	}
	
	private void SKDownClick()
	{
		
		if(tmpskLevel > skLevel)
		{
			tmpskLevel -= 1/maxLevel;	uiSkill.SetLevelBack(tmpskLevel);	UpdateUpgradeCost();	coinsSpending -= upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();		}
	}
	
	private void SKUpClick()
	{
		if( coinsAmount-coinsSpending >= upgradeCost && tmpskLevel < 1.0f)
		{
			coinsSpending += upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();	tmpskLevel += 1/maxLevel;	uiSkill.SetLevelBack(tmpskLevel);	UpdateUpgradeCost();		}
	}
	
	private void SHDownClick()
	{
		
		if(tmpshLevel > shLevel)
		{
			tmpshLevel -= 1/maxLevel;	uiShield.SetLevelBack(tmpshLevel);	UpdateUpgradeCost();	coinsSpending -= upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();		}
	}
	
	private void SHUpClick()
	{
		if( coinsAmount-coinsSpending >= upgradeCost && tmpshLevel < 1.0f)
		{
			coinsSpending += upgradeCost;	uiCoins.text = (coinsAmount-coinsSpending).ToString();	tmpshLevel += 1/maxLevel;	uiShield.SetLevelBack(tmpshLevel);	UpdateUpgradeCost();		}
	}
	
	/// <summary>
	/// Loads slider positions and turret part levels the same way as the soldier tab, with staged
	/// copies equal to the stored values.
	/// </summary>
	private void InitializeTurret()
	{
		uiHorizental.value = UserDB.GetTurretHor();
		uiVertical.value = UserDB.GetTurretVer();

		turretMaxLevel = UserDB.MaxLevel;
		
		DataDB tmpSR = UserDB.Get("SR");	DataDB tmpSP = UserDB.Get("SP");	DataDB tmpRC = UserDB.Get("RC");	DataDB tmpML = UserDB.Get("ML");
		
		tmpsrLevel = srLevel = tmpSR.value/turretMaxLevel;	tmpspLevel = spLevel = tmpSP.value/turretMaxLevel;		tmprcLevel = rcLevel = tmpRC.value/turretMaxLevel;		tmpmlLevel = mlLevel = tmpML.value/turretMaxLevel;	
		
		uiSR.SetTitle(tmpSR.longText);	uiSP.SetTitle(tmpSP.longText);	uiRC.SetTitle(tmpRC.longText);	uiML.SetTitle(tmpML.longText);

		uiSR.SetLevel(srLevel);		uiSP.SetLevel(spLevel);		uiRC.SetLevel(rcLevel);		uiML.SetLevel(mlLevel);
		
		// Update upgrade cost
		UpdateTurretUpgradeCost();
	}
	
	/// <summary>
	/// Only logs; slider values are stored only when BackToMainMenu runs.
	/// </summary>
	public void OnHorizentalChange()
	{
		Debug.Log (uiHorizental.value);
	}
	
	public void OnVerticalChange()
	{
		Debug.Log (uiVertical.value);
	}
	
	/// <summary>
	/// Same pricing as UpdateUpgradeCost, but over the four turret parts. The base and the
	/// threshold still come from the soldier rank `level`, not from a turret level.
	/// </summary>
	private void UpdateTurretUpgradeCost()
	{
		float avgLevel = (tmpsrLevel+tmpspLevel+tmprcLevel+tmpmlLevel)/4.0f;
		turretUpgradeCost = (int)(1000.0f*level);
		
		// If total of parts upgrade more than the current level then longger one
		// to upgrade
		if(avgLevel > level)
		{
			turretUpgradeCost = 100*(int)(avgLevel*10);
		} 
		
		uiTurretUpgradeCost.text = "x" + turretUpgradeCost.ToString() + "/Upgrade";
	}
	
	private void SRDownClick()
	{
		if(tmpsrLevel > srLevel)
		{
			// Steps back before repricing, so the recomputed price equals what the undone step
			// cost, and that amount is refunded.
			tmpsrLevel -= 1/turretMaxLevel;						uiSR.SetLevelBack(tmpsrLevel);
			UpdateTurretUpgradeCost();
			coinsSpending -= turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
		}
	}
	
	private void SRUpClick()
	{
		// Each turret up click runs in the same order as the soldier ones: check the remaining
		// coins and the 1.0 cap, charge, step, then reprice.
		if( coinsAmount-coinsSpending >= turretUpgradeCost && tmpsrLevel < 1.0f)
		{
			coinsSpending += turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
			tmpsrLevel += 1/turretMaxLevel;						uiSR.SetLevelBack(tmpsrLevel);
			UpdateTurretUpgradeCost();
		}
	}
	
	private void SPDownClick()
	{
		if(tmpspLevel > spLevel)
		{
			tmpspLevel -= 1/turretMaxLevel;						uiSP.SetLevelBack(tmpspLevel);
			UpdateTurretUpgradeCost();
			coinsSpending -= turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
		}
	}
	
	private void SPUpClick()
	{
		if( coinsAmount-coinsSpending >= turretUpgradeCost && tmpspLevel < 1.0f)
		{
			coinsSpending += turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
			tmpspLevel += 1/turretMaxLevel;						uiSP.SetLevelBack(tmpspLevel);
			UpdateTurretUpgradeCost();
		}
	}

	private void RCDownClick()
	{
		if(tmprcLevel > rcLevel)
		{
			tmprcLevel -= 1/turretMaxLevel;						uiRC.SetLevelBack(tmprcLevel);
			UpdateTurretUpgradeCost();
			coinsSpending -= turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
		}
	}
	
	private void RCUpClick()
	{
		if( coinsAmount-coinsSpending >= turretUpgradeCost && tmprcLevel < 1.0f)
		{
			coinsSpending += turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
			tmprcLevel += 1/turretMaxLevel;						uiRC.SetLevelBack(tmprcLevel);
			UpdateTurretUpgradeCost();
		}
	}

	private void MLDownClick()
	{
		if(tmpmlLevel > mlLevel)
		{
			tmpmlLevel -= 1/turretMaxLevel;						uiML.SetLevelBack(tmpmlLevel);
			UpdateTurretUpgradeCost();
			coinsSpending -= turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
		}
	}
	
	private void MLUpClick()
	{
		if( coinsAmount-coinsSpending >= turretUpgradeCost && tmpmlLevel < 1.0f)
		{
			coinsSpending += turretUpgradeCost;			uiCoins.text = (coinsAmount-coinsSpending).ToString();
			tmpmlLevel += 1/turretMaxLevel;						uiML.SetLevelBack(tmpmlLevel);
			UpdateTurretUpgradeCost();
		}
	}

	/// <summary>
	/// On the first enable, Unity calls OnEnable before Start, so currentTab can still be null
	/// here; the check covers that.
	/// </summary>
	public void ShowSoldierCaps()
	{
		if(currentTab != null)
		{
			currentTab.SetActive(false);
		}
		
		currentTab = soldierCaps;
		currentTab.SetActive(true);
	}
	
	public void ShowTurret()
	{
		currentTab.SetActive(false);
		currentTab = turret;
		currentTab.SetActive(true);
	}
	
	public void ShowMore()
	{
		currentTab.SetActive(false);
		currentTab = more;
		currentTab.SetActive(true);
	}
	
	/// <summary>
	/// The staged levels are only written when some coins were reserved. With no spending, the
	/// stored levels are left as they are.
	/// </summary>
	public void BackToMainMenu()
	{
		Debug.Log("coinsSpending " + coinsSpending);
		
		// Staged fractions are multiplied back by the max level and truncated to int, so 0.3 with
		// a max of 10 stores 3.
		if(coinsSpending > 0)
		{
			// Add coins
			UserDB.AddCoins(-coinsSpending);
			// Upgrade soldier parts
			UserDB.Set("HP", (int)(tmphpLevel*maxLevel));
			UserDB.Set("PW", (int)(tmppwLevel*maxLevel));
			UserDB.Set("SH", (int)(tmpshLevel*maxLevel));
			UserDB.Set("SK", (int)(tmpskLevel*maxLevel));
			// Upgrade turret parts
			UserDB.Set("SR", (int)(tmpsrLevel*turretMaxLevel));
			UserDB.Set("SP", (int)(tmpspLevel*turretMaxLevel));
			UserDB.Set("RC", (int)(tmprcLevel*turretMaxLevel));
			UserDB.Set("ML", (int)(tmpmlLevel*turretMaxLevel));
		}

		// Slider positions are saved whether or not anything was bought, and Save runs after all
		// the Set calls.
		UserDB.SetTurretHor(uiHorizental.value);
		UserDB.SetTurretVer(uiVertical.value);

		UserDB.Save();
	}
	
	/// <summary>
	/// Every enable discards staged changes: InitProfile zeroes coinsSpending, and the tab
	/// initializers reset each staged level to its stored value.
	/// </summary>
	private void OnEnable()
	{
		ShowSoldierCaps();
		// InitProfile reads the coin balance that the up-click checks compare against.
		InitProfile();
		InitializeSoldierTab();
		InitializeTurret();
	}
	
	private void OnDisable()
	{
		
	}

	// Use this for initialization
	private void Start () 
	{
		// Set here as well, since OnEnable may have run ShowSoldierCaps before Start.
		currentTab = soldierCaps;
		
		// Handlers are added once in Start rather than in OnEnable, so re-enabling the screen does
		// not subscribe them twice.
		uiHP.OnUpClick += HPUpClick;		uiHP.OnDownClick += HPDownClick;
		uiPower.OnUpClick += PWUpClick;	uiPower.OnDownClick += PWDownClick;
		uiSkill.OnUpClick += SKUpClick;	uiSkill.OnDownClick += SKDownClick;
		uiShield.OnUpClick += SHUpClick;	uiShield.OnDownClick += SHDownClick;
		
		uiSR.OnUpClick += SRUpClick;		uiSR.OnDownClick += SRDownClick;
		uiSP.OnUpClick += SPUpClick;		uiSP.OnDownClick += SPDownClick;
		uiRC.OnUpClick += RCUpClick;		uiRC.OnDownClick += RCDownClick;
		uiML.OnUpClick += MLUpClick;		uiML.OnDownClick += MLDownClick;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
