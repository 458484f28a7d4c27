/*
 * Runs a talent window where the player picks a weapon-type tab, views five talents for that type,
 * spends talent points to level them and performs one breakthrough per type. OnInit restores the
 * last tab by calling refreshTypeGift with readSave set. refreshTypeGift maps the tab to
 * gunTypeId, stores the tab index, saves and calls refreshGiftList, which redraws the five gift
 * buttons, their lock state and the breakthrough button. Clicking a gift runs showGiftDesc, which
 * stores selectGift and currentGiftId for addGift. addGift and doBreakThrough change DataManager
 * state, then redraw, save and refresh the main status.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GiftWindow : Window
{
	protected override void OnInit()
	{
		// Tab 0 is the general type with gun type 0, ahead of the per-weapon tabs.
		this.typeMap[0] = "通用";
		this.typeMap[1] = "突击";
		List<int> unlockWeaponId = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId;
		if (unlockWeaponId.Contains(2))
		{
			this.typeMap[2] = "狙击";
		}
		if (unlockWeaponId.Contains(3))
		{
			this.typeMap[3] = "左轮";
		}
		this.typeMap[4] = "近战";
		// Five gift slots, bound below to children n1 to n5.
		this.giftbtns = new GButton[5];
		this.contentPane = UIPackage.CreateObject("Package1", "giftPanel").asCom;
		this.stoneBar = this.contentPane.GetChild("stoneBar").asProgress;
		this.giftBreakBtn = this.contentPane.GetChild("giftBreakBtn").asButton;
		this.giftBreakBtn.GetChild("n2").text = "突破";
		this.selectIndex = this.contentPane.GetController("selectIndex");
		this.descText = this.contentPane.GetChild("descText").asTextField;
		this.giftLearnBtn = this.contentPane.GetChild("giftLearnBtn").asButton;
		this.giftPointText = this.contentPane.GetChild("giftPointText").asTextField;
		this.upgradeCostText = this.contentPane.GetChild("upgradeCostText").asTextField;
		this.typeBtnList = this.contentPane.GetChild("n36").asList;
		this.typeBtnList.itemRenderer = new ListItemRenderer(this.RenderTypeBtn);
		// The tab count comes from typeMap, while RenderTypeBtn reads unlockWeaponId[index-1] for
		// every tab after the first, so the two must line up.
		this.typeBtnList.numItems = this.typeMap.Count;
		for (int i = 1; i <= 5; i++)
		{
			this.giftbtns[i - 1] = this.contentPane.GetChild("n" + i.ToString()).asButton;
		}
		// Makes the first refreshTypeGift restore the saved tab; that call clears the flag.
		this.readSave = true;
		this.refreshTypeGift();
		this.Center();
		this.contentPane.GetChild("closeBtn").onClick.Add(delegate()
		{
			// Saves before hiding so learned talents persist.
			SingletonMono<DataManager>.GetInstance().saveGame();
			this.Hide();
		});
		this.giftLearnBtn.onClick.Add(new EventCallback0(this.addGift));
		this.breakDetailBtn = this.contentPane.GetChild("breakDetailBtn").asButton;
		this.descDetailWindow = new DescDetailWindow();
		// Press and hold shows the breakthrough explanation; releasing hides it.
		this.breakDetailBtn.onTouchBegin.Add(new EventCallback0(this.showBreakDesc));
		this.breakDetailBtn.onTouchEnd.Add(new EventCallback0(this.hideBreakDesc));
	}

	private void showBreakDesc()
	{
		this.descDetailWindow.Show();
		this.descDetailWindow.setConent("消耗突破丸和5个天赋点来突破，突破之后天赋上限增加");
	}

	private void hideBreakDesc()
	{
		this.descDetailWindow.Hide();
	}

	private void refreshTypeGift()
	{
		if (this.readSave)
		{
			this.selectIndex.selectedIndex = SingletonMono<DataManager>.GetInstance().gameData.selectGiftTabIndex;
		}
		if (this.selectIndex.selectedIndex == 0)
		{
			this.gunTypeId = 0;
		}
		else
		{
			// Tabs after the first map to unlockWeaponId[tab-1], clamped to the last entry; tab 3
			// with unlock list [1, 2] gives unlockIndex 2, clamped to 1, so gunTypeId becomes 2.
			int unlockIndex = this.selectIndex.selectedIndex - 1;
			if (unlockIndex > SingletonMono<DataManager>.GetInstance().save.unlockWeaponId.Count - 1)
			{
				unlockIndex = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId.Count - 1;
			}
			this.gunTypeId = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId[unlockIndex];
		}
		SingletonMono<DataManager>.GetInstance().gameData.selectGiftTabIndex = this.selectIndex.selectedIndex;
		SingletonMono<DataManager>.GetInstance().saveGame();
		// refreshGiftList reads indexes 0 to 4, so each gun type needs at least five gifts.
		this.showList = SingletonMono<DataManager>.GetInstance().gifts.FindAll((Gift x) => x.gunType == this.gunTypeId);
		this.refreshGiftList();
		this.readSave = false;
	}

	private int getStoneCount()
	{
		InventoryQuantity inventoryQuantity = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find((InventoryQuantity x) => x.id == 47);
		if (inventoryQuantity == null || inventoryQuantity.num < 0)
		{
			return 0;
		}
		return inventoryQuantity.num;
	}

	private void refreshGiftList()
	{
		PlayerInfo playerInfo = SingletonMono<DataManager>.GetInstance().playerInfos[0];
		List<Gift> brokenGifts = SingletonMono<DataManager>.GetInstance().gifts.FindAll((Gift x) => SingletonMono<DataManager>.GetInstance().gameData.breakThrounghGiftIds.Contains(x.id));
		this.giftBreakBtn.GetChild("n2").text = "突破";
		this.giftBreakBtn.grayed = false;
		// The button starts enabled on each redraw and is grayed, with its handler removed, when
		// any broken-through gift matches the current gun type.
		this.giftBreakBtn.onClick.Add(new EventCallback0(this.doBreakThrough));
		foreach (Gift gift in brokenGifts)
		{
			if (gift.gunType == this.gunTypeId)
			{
				this.giftBreakBtn.GetChild("n2").text = "已突破";
				this.giftBreakBtn.grayed = true;
				this.giftBreakBtn.onClick.Remove(new EventCallback0(this.doBreakThrough));
			}
		}
		// A full bar of 10 matches the count of item 47 that doBreakThrough requires.
		this.stoneBar.max = 10.0;
		this.stoneBar.value = this.getStoneCount();
		for (int i = 1; i <= 5; i++)
		{
			int index = i - 1;
			this.giftbtns[index] = this.contentPane.GetChild("n" + i.ToString()).asButton;
			Gift selectGift = this.showList[index];
			GiftQuantity giftQuantity = SingletonMono<DataManager>.GetInstance().giftQuantities.Find((GiftQuantity x) => x.id == selectGift.id);
			this.giftbtns[index].data = selectGift.id;
			this.giftbtns[index].grayed = true;
			// A slot unlocks when its gift has no prerequisite (preId 0) or the prerequisite's
			// learned count has reached that prerequisite's maxLevel; otherwise it stays grayed.
			if (selectGift.preId == 0)
			{
				this.giftbtns[index].grayed = false;
			}
			else
			{
				GiftQuantity preQuantity = SingletonMono<DataManager>.GetInstance().giftQuantities.Find((GiftQuantity x) => x.id == selectGift.preId);
				Gift preGift = SingletonMono<DataManager>.GetInstance().gifts.Find((Gift x) => x.id == selectGift.preId);
				if (preQuantity != null && preQuantity.num >= preGift.maxLevel)
				{
					this.giftbtns[index].grayed = false;
				}
			}
			if (selectGift != null)
			{
				this.giftbtns[index].GetChild("nameText").text = selectGift.name;
				this.giftbtns[index].onClick.Add(new EventCallback1(this.showGiftDesc));
				Debug.Log(selectGift.id.ToString() + "-" + selectGift.MaxLevel.ToString());
				// Shows learned/max, e.g. "2/5"; it reads giftQuantity.num, so each shown gift
				// needs a GiftQuantity entry.
				this.giftbtns[index].GetChild("pointText").text = giftQuantity.num.ToString() + "/" + selectGift.MaxLevel.ToString();
			}
		}
		this.giftPointText.text = playerInfo.giftPoint.ToString();
	}

	private void doBreakThrough()
	{
		// Both costs are checked before anything is deducted, so a failed check changes nothing.
		if (SingletonMono<DataManager>.GetInstance().playerInfos[0].giftPoint < 5)
		{
			SingletonMono<MainUI>.GetInstance().showTip("天赋点不足", 2f);
			return;
		}
		InventoryQuantity inventoryQuantity = SingletonMono<DataManager>.GetInstance().inventoryQuantities.Find((InventoryQuantity x) => x.id == 47);
		if (inventoryQuantity == null || inventoryQuantity.num < 10)
		{
			SingletonMono<MainUI>.GetInstance().showTip("突破石不足", 2f);
			return;
		}
		SingletonMono<DataManager>.GetInstance().playerInfos[0].giftPoint -= 5;
		inventoryQuantity.num -= 10;
		// Marks every gift of the current gun type as broken through, skipping ids already
		// recorded; with 7 points and 12 items the player is left with 2 and 2.
		foreach (Gift gift in SingletonMono<DataManager>.GetInstance().gifts.FindAll((Gift x) => x.gunType == this.gunTypeId))
		{
			if (!SingletonMono<DataManager>.GetInstance().gameData.breakThrounghGiftIds.Contains(gift.id))
			{
				SingletonMono<DataManager>.GetInstance().gameData.breakThrounghGiftIds.Add(gift.id);
			}
		}
		SingletonMono<MainUI>.GetInstance().showTip("突破成功", 2f);
		// The redraw grays the breakthrough button for this type.
		this.refreshGiftList();
		SingletonMono<DataManager>.GetInstance().saveGame();
		SingletonMono<MainUI>.GetInstance().setStatus();
	}

	private void RenderTypeBtn(int index, GObject obj)
	{
		GButton btn = obj.asButton;
		btn.title = index.ToString();
		btn.GetChild("nameText").text = "";
		int gunType;
		// Uses the same tab-to-type mapping as refreshTypeGift, so tab i and its button agree on
		// the gun type.
		if (index == 0)
		{
			gunType = 0;
		}
		else
		{
			gunType = SingletonMono<DataManager>.GetInstance().save.unlockWeaponId[index - 1];
		}
		btn.data = gunType;
		btn.onClick.Add(new EventCallback0(this.refreshTypeGift));
		btn.GetChild("nameText").text = this.typeMap[gunType];
	}

	private void showGiftDesc(EventContext context)
	{
		GObject giftBtn = context.sender as GObject;
		// Clears every slot's highlight so only the clicked slot stays marked.
		for (int i = 1; i <= 5; i++)
		{
			this.giftbtns[i - 1].GetChild("highlight").visible = false;
		}
		giftBtn.asButton.GetChild("highlight").visible = true;
		int id = (int)giftBtn.data;
		Gift gift = SingletonMono<DataManager>.GetInstance().gifts.Find((Gift x) => x.id == id);
		this.selectGift = gift;
		this.currentGiftId = id;
		this.descText.text = gift.desc.Replace("{0}", gift.value.ToString());
		this.upgradeCostText.text = gift.costPoint.ToString();
		// Locked slots hide the learn button, which is how the prerequisite rule reaches addGift.
		this.giftLearnBtn.visible = !giftBtn.grayed;
	}

	private void addGift()
	{
		// currentGiftId stays 0 until a gift is clicked, so learning does nothing before then.
		if (this.currentGiftId <= 0)
		{
			return;
		}
		// Points must cover the cost; with 3 points and cost 2 the learn goes ahead and leaves 1.
		if (SingletonMono<DataManager>.GetInstance().playerInfos[0].giftPoint - this.selectGift.costPoint < 0)
		{
			return;
		}
		// Stops once the learned count reaches MaxLevel.
		if (SingletonMono<DataManager>.GetInstance().giftQuantities.Find((GiftQuantity x) => x.id == this.currentGiftId).num >= this.selectGift.MaxLevel)
		{
			return;
		}
		SingletonMono<DataManager>.GetInstance().addGiftQuantity(this.currentGiftId, 1);
		SingletonMono<DataManager>.GetInstance().playerInfos[0].giftPoint -= this.selectGift.costPoint;
		this.refreshGiftList();
		SingletonMono<DataManager>.GetInstance().saveGame();
		SingletonMono<MainUI>.GetInstance().setStatus();
	}

	protected override void OnShown()
	{
		base.OnShown();
		// Shows the talent tutorial only when it has not been skipped and tutorials are on.
		if (SingletonMono<DataManager>.GetInstance().gameData.skipGiftTutorial == 0 && SingletonMono<DataManager>.GetInstance().save.showTutorial == 1)
		{
			DialogWindow dialogWindow = new DialogWindow
			{
				type = "gift"
			};
			dialogWindow.Show();
			dialogWindow.setTextIndex(14);
			dialogWindow.showNextText();
		}
	}

	private GTextField descText;

	private GTextField giftPointText;

	private GTextField upgradeCostText;

	private GButton[] giftbtns;

	/// <summary>
	/// Gift id set by showGiftDesc and used by addGift; 0 means none selected.
	/// </summary>
	private int currentGiftId;

	private GButton giftLearnBtn;

	private Gift selectGift;

	private Controller selectIndex;

	private GList typeBtnList;

	/// <summary>
	/// True only during the first refreshTypeGift from OnInit.
	/// </summary>
	private bool readSave;

	private GButton giftBreakBtn;

	private GButton breakDetailBtn;

	private DescDetailWindow descDetailWindow;

	private GProgressBar stoneBar;

	private Dictionary<int, string> typeMap = new Dictionary<int, string>();

	private List<Gift> showList = new List<Gift>();

	/// <summary>
	/// Replaced by refreshTypeGift during OnInit before any gift is shown.
	/// </summary>
	private int gunTypeId = 1;
}
