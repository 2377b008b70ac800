/*
 * Lists the overmap nodes and battleable units in range and lets the player pick one with a
 * CursorMenu. Show disables OvermapControls and rebuilds one item per node, then one per unit.
 * Each item's select delegate either opens the battle window, node info or building info, then
 * hides this list. Menu_Back in Update re-enables overmap controls and hides the window.
 * onChangeInputFunc gathers closures that refresh each item's button sprite whenever the input
 * changes, alongside the back-button sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Window_MultipleActions : MonoBehaviour {

	private static Window_MultipleActions instance;

	public Transform pfWindow_MultipleActions_Item;

	private CursorMenu cursorMenu;

	private MyUtils.DelVoid onChangeInputFunc;

	private void Awake() {
		instance = this;

		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		// Creates an empty menu so cursorMenu is not null before the first Show replaces it.
		cursorMenu = new CursorMenu();
		
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		Hide_Instance();
	}

	private void OnChangeInput() {
		if( onChangeInputFunc != null ) onChangeInputFunc();

		// Refreshes the back button's sprite on every input change, separately from the per-item
		// closures.
		transform.Find("BackButton").GetComponent<Image>().sprite = InputHandler.GetSprite( InputHandler.ButtonAction.Menu_Back );
	}
	private void Start() {
		InputHandler.onChangeInput += OnChangeInput;
	}
	private void OnDestroy() {
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private MyUtils.DelVoid SetBackgroundVisibility( Transform transform, bool visibility ) {
		return delegate() {
			transform.Find("Background").gameObject.SetActive( visibility );
		};
	}

	private void Update() {
		cursorMenu.Update();

		// Back restores the OvermapControls that Show disabled. The item actions instead leave
		// them disabled for the window they open.
		if( InputHandler.GetButtonDown( InputHandler.ButtonAction.Menu_Back ) ) {
			OvermapControls.isEnabled = true;
			Hide_Instance();
		}
	}

	private void Show_Instance( List<OvermapNode> nodesInRangeList, List<IOvermapBattleable> unitsInRangeList ) {
		gameObject.SetActive(true);
		OvermapControls.isEnabled = false;
		// Dropped here so closures for the previous, destroyed items are not kept.
		onChangeInputFunc = null;

		cursorMenu = new CursorMenu();


		Transform container = transform.Find("Container");
		MyUtils.DestroyChildren( container );
		int index = 0;
		foreach( OvermapNode node in nodesInRangeList ) {
			Transform item = Instantiate( pfWindow_MultipleActions_Item );
			item.SetParent( container, false );
			// Items sit 40 units apart going down. index keeps counting into the unit loop, so
			// with 2 nodes the first unit is at index 2, y = -80.
			Vector2 itemPos = new Vector2( 0, -40f * index );
			item.GetComponent<RectTransform>().anchoredPosition = itemPos;

			// Enemy nodes show only their type; other nodes also show their soldier count.
			if( node.IsEnemy() ) {
				item.Find("Text").GetComponent<Text>().text = node.GetTypeString();
			} else {
				item.Find("Text").GetComponent<Text>().text = node.GetTypeString() + " (" + node.GetArmy().soldierAmount + ")";
			}

			// Copies the node into a local so each delegate stays bound to its own node.
			OvermapNode nodeClosure = node;
			onChangeInputFunc += delegate() {
				item.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite( InputHandler.ButtonAction.Menu_Select );
			};
			// Links each entry to index-1 above and index+1 below, with -1 for left and right. The
			// first delegate hides the item's background and button, and the second shows them.
			cursorMenu.AddCursorAction(
				index,
				index-1, index+1, -1, -1,
				delegate() {
					item.Find("Background").gameObject.SetActive( false );
					item.Find("Button").gameObject.SetActive( false );
				},
				delegate() {
					item.Find("Background").gameObject.SetActive( true );
					item.Find("Button").gameObject.SetActive( true );
				},
				delegate() {
				// For an enemy node, joins an existing battle at that node if there is one.
				// Otherwise it starts a new battle of the player's army against the node's army,
				// placed on the node itself.
				if( nodeClosure.IsEnemy() ) {
					Overmap_Battle battle = Overmap_Battle.GetBattleWithNode( nodeClosure );
					List<Army> playerArmyList, enemyArmyList;
					OvermapNode battleNode;

					if( battle != null ) {
						playerArmyList = battle.GetFriendlyArmies();
						// Adds the player's army to the existing battle's friendly armies.
						playerArmyList.Add( GameState.playerInfo.army );
						enemyArmyList = battle.GetEnemyArmies();
						battleNode = battle.battleLocationOvermapNode;
					} else {
						List<Army> tempList;
						tempList = new List<Army>(); tempList.Add( GameState.playerInfo.army ); playerArmyList = tempList;
						tempList = new List<Army>(); tempList.Add( nodeClosure.GetArmy() ); enemyArmyList = tempList;
						battleNode = nodeClosure;
					}

					OvermapControls.isEnabled = false;
					OvermapWindow_Battle.Show(
						battleNode,
						playerArmyList,
						enemyArmyList,
						nodeClosure.region,
						false
					);
					Hide_Instance();
				} else {
					Sound_Manager.PlaySound( myNameSpace.Sound.Open_Map );
					OvermapControls.isEnabled = false;
					Window_NodeInfo.Show( nodeClosure );
					Hide_Instance();
				}
			});
			index++;
		}
		foreach( IOvermapBattleable unit in unitsInRangeList ) {
			Transform item = Instantiate( pfWindow_MultipleActions_Item );
			item.SetParent( container, false );
			Vector2 itemPos = new Vector2( 0, -40f * index );
			item.GetComponent<RectTransform>().anchoredPosition = itemPos;

			IOvermapBattleable unitClosure = unit;
			// Only unit labels get the localized font set here; node labels keep the prefab's
			// font.
			item.Find("Text").GetComponent<Text>().font = Localization.GetFont();
			// These type checks are independent, so a unit matching none keeps the prefab's text.
			if( unitClosure is Overmap_Roamer ) {
				item.Find("Text").GetComponent<Text>().text = Localization.GetString( Localization.Key.Roamers ) + " (" + unit.GetArmy().soldierAmount + ")";
			}
			if( unitClosure is Overmap_Convoy ) {
				item.Find("Text").GetComponent<Text>().text = OvermapNode.GetTypeString(OvermapNode.Type.Convoy) + " (" + unit.GetArmy().soldierAmount + ")";
			}
			if( unitClosure is Overmap_Hero ) {
				item.Find("Text").GetComponent<Text>().text = (unitClosure as Overmap_Hero).GetName() + " (" + unit.GetArmy().soldierAmount + ")";
			}
			if( unitClosure is Overmap_Building ) {
				item.Find("Text").GetComponent<Text>().text = (unitClosure as Overmap_Building).GetName();
			}

			onChangeInputFunc += delegate() {
				item.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite( InputHandler.ButtonAction.Menu_Select );
			};
			cursorMenu.AddCursorAction(
				index,
				index-1, index+1, -1, -1,
				delegate() {
					item.Find("Background").gameObject.SetActive( false );
					item.Find("Button").gameObject.SetActive( false );
				},
				delegate() {
					item.Find("Background").gameObject.SetActive( true );
					item.Find("Button").gameObject.SetActive( true );
				},
				delegate() {
				// Friendly buildings open their info window. Enemy buildings, roamers, convoys and
				// heroes all lead to a battle.
				if( unitClosure is Overmap_Building && !unitClosure.IsEnemy() ) {
					Window_BuildingInfo.Show( unitClosure as Overmap_Building );
					Hide_Instance();
				} else {
					Overmap_Battle battle = Overmap_Battle.GetBattleWithUnit( unitClosure );
					List<Army> playerArmyList, enemyArmyList;
					OvermapNode battleNode;

					if( battle != null ) {
						playerArmyList = battle.GetFriendlyArmies();
						playerArmyList.Add( GameState.playerInfo.army );
						enemyArmyList = battle.GetEnemyArmies();
						battleNode = battle.battleLocationOvermapNode;
					} else {
						List<Army> tempList;
						tempList = new List<Army>(); tempList.Add( GameState.playerInfo.army ); playerArmyList = tempList;
						tempList = new List<Army>(); tempList.Add( unitClosure.GetArmy() ); enemyArmyList = tempList;

						// A fresh battle needs a node: roamers and heroes get a wilderness node,
						// enemy buildings a building node and convoys a convoy node.
						if( unitClosure is Overmap_Roamer || unitClosure is Overmap_Hero ) {
							battleNode = Overmap.GenerateWildernessNode( unitClosure as IOvermapUnit );
						} else {
							battleNode = unitClosure is Overmap_Building ? Overmap.GenerateOvermapBuildingNode( unitClosure as Overmap_Building ) : Overmap.GenerateConvoyNode( unitClosure as IOvermapUnit );
						}
					}

					// Takes the region from the unit's position; it stays null if the unit matches
					// none of the four types.
					Region region = null;
					if( unitClosure is Overmap_Convoy ) {
						region = Region.GetRegionWithPosition( (unitClosure as Overmap_Convoy).GetPosition() );
					}
					if( unitClosure is Overmap_Roamer ) {
						region = Region.GetRegionWithPosition( (unitClosure as Overmap_Roamer).GetPosition() );
					}
					if( unitClosure is Overmap_Hero ) {
						region = Region.GetRegionWithPosition( (unitClosure as Overmap_Hero).GetPosition() );
					}
					if( unitClosure is Overmap_Building ) {
						region = Region.GetRegionWithPosition( (unitClosure as Overmap_Building).GetPosition() );
					}

					OvermapControls.isEnabled = false;
					OvermapWindow_Battle.Show(
						battleNode,
						playerArmyList,
						enemyArmyList,
						region,
						false
					);
					Hide_Instance();
				}
			});
			index++;
		}

		// Directions are set up only after every action has been added, so navigation covers both
		// lists.
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		// Runs the collected closures once so the new items show the current input's sprites right
		// away.
		OnChangeInput();
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show( List<OvermapNode> nodesInRangeList, List<IOvermapBattleable> unitsInRangeList ) {
		instance.Show_Instance( nodesInRangeList, unitsInRangeList );
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
