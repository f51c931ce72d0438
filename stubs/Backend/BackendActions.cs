// Stand-in for the game's backend server: the answer to each postaction of the client's form posts,
// named and shaped as the client's data classes read them (see BackendServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend
{
	public sealed partial class BackendServer
	{
		const int RoleMember = 1;
		const int RoleLeader = 4;
		// Clan.ClanMessageType numbers.
		const int GeneralMessage = 0, JoinMessage = 1, LeaveMessage = 2, DonationMessage = 3, FriendlyRequestedMessage = 5, PromoteMessage = 8, DemoteMessage = 9, KickMessage = 10;

		JsonObject Answer(string action, Dictionary<string, string> f, JsonObject customer)
		{
			JsonObject club = Club;
			switch (action)
			{
				case "getguest":
				case "getuser":
				case "authenticate":
					return new JsonObject
					{
						["CustomerData"] = new JsonObject
						{
							["CustomerID"] = customer["CustomerID"].DeepClone(),
							["PlatformUserID"] = customer["PlatformUserID"].DeepClone(),
							["PlatformUserName"] = customer["PlatformUserName"].DeepClone(),
							["Language"] = customer["Language"].DeepClone(),
							["Registered"] = customer["Registered"].DeepClone(),
						}
					};
				case "active":
					return Ok(1);
				case "clubdataunity":
					SettleManagerLevel();
					return new JsonObject { ["configData"] = Config.DeepClone(), ["gameData"] = FullGameData(customer) };
				case "challengesdata":
					return new JsonObject { ["challengeData"] = Game["challengeData"].DeepClone() };
				case "packstart":
				{
					int slot = GetInt(f, "ps");
					if (slot >= 1 && slot <= 4 && I(club["slot" + slot + "PackLevel"]) > 0)
					{
						club["slot" + slot + "PackDate"] = Now;
					}
					return SlotData();
				}
				case "buypack":
					return BuyPack(GetInt(f, "pl"), GetInt(f, "ps"), GetInt(f, "ca"));
				case "buycash":
				{
					int level = GetInt(f, "pl");
					JsonArray packs = (JsonArray)Rules["cashPacks"];
					int success = 0;
					if (level >= 1 && level <= packs.Count && I(club["credits"]) >= I(packs[level - 1]["credits"]))
					{
						Add(club, "credits", -I(packs[level - 1]["credits"]));
						Add(club, "cash", I(packs[level - 1]["cash"]));
						success = level;
					}
					return new JsonObject { ["success"] = success, ["clubData"] = club.DeepClone() };
				}
				case "buycredits":
				{
					// Verified as with the store's server: the store approved an order of this product
					// with this purchase token (transactionid), and no earlier post used it.
					string token = Get(f, "transactionid");
					JsonNode amount = Rules["creditProducts"][Get(f, "productid")];
					if (State["usedPurchaseTokens"] == null)
					{
						State["usedPurchaseTokens"] = new JsonArray();
					}
					JsonArray used = (JsonArray)State["usedPurchaseTokens"];
					bool verified = amount != null && UnityEngine.Purchasing.PurchasingTestHooks.ApprovedProduct(token) == Get(f, "productid") && !used.Any(t => (string)t == token);
					if (verified)
					{
						used.Add(token);
						Add(club, "credits", I(amount));
					}
					return new JsonObject
					{
						["verified"] = verified, ["success"] = verified ? 1 : 0, ["clubData"] = club.DeepClone(),
						["productid"] = Get(f, "productid"), ["localprice"] = Get(f, "localprice"), ["currencycode"] = Get(f, "currencycode"), ["receipt"] = Get(f, "receipt"),
					};
				}
				case "rewardvideo":
					// The reward is the arena's cash win (Util.GetArenaLevelCashWin).
					Add(club, "cash", I(Config["configPackData"][1]["arenaData"][Arena() - 1]));
					return new JsonObject { ["success"] = 1, ["clubData"] = club.DeepClone() };
				case "upgradeplayer":
					return UpgradePlayer(SquadPlayer(GetInt(f, "pid")));
				case "sellplayer":
					return SellPlayer(GetInt(f, "pid"), customer);
				case "getTransferList":
					return new JsonObject { ["PlayerData"] = TransferList() };
				case "buyplayer":
					return BuyPlayer(GetInt(f, "pid"), Get(f, "multiBuy") == bool.TrueString, customer);
				case "setNewPlayer":
				{
					JsonObject player = SquadPlayer(GetInt(f, "pid"));
					if (player != null)
					{
						player["newPlayer"] = 0;
					}
					return Ok(player != null ? 1 : 0);
				}
				case "saveLineup":
					Game["tacticsData"] = JsonNode.Parse(Get(f, "tacticsdata"));
					return Ok(1);
				case "setManagerLevelUnlocks":
					Game["managerLevelUnlocksData"] = new JsonArray(Get(f, "pts").Split(',').Select(p => (JsonNode)int.Parse(p)).ToArray());
					return Ok(1);
				case "updatelang":
					customer["Language"] = Get(f, "lang");
					return Ok(1);
				case "setlinkcode":
					customer["LinkCode"] = Get(f, "linkcode");
					return Ok(1);
				case "matchEndData":
					// Match results are applied by the match server; this hands back the state after it.
					return new JsonObject
					{
						["clubData"] = club.DeepClone(),
						["clanData"] = new JsonObject { ["clanMessages"] = ClanView(I(club["clanID"]))["clanMessages"].DeepClone() },
						["challengeData"] = Game["challengeData"].DeepClone(),
						["donationMessageData"] = Game["donationMessageData"].DeepClone(),
					};
				case "challengeclaimed":
					return ClaimChallenge(GetInt(f, "challengeID"));
				case "achievementmade":
				case "achievementclaimed":
				{
					int type = GetInt(f, "achievementtype");
					JsonArray achievements = (JsonArray)Game["achievementsData"];
					JsonObject achievement = achievements.Select(a => a.AsObject()).FirstOrDefault(a => I(a["achievementType"]) == type);
					if (achievement == null)
					{
						achievement = new JsonObject { ["achievementType"] = type, ["achieved"] = 1, ["claimed"] = 0 };
						achievements.Add(achievement);
					}
					if (action == "achievementclaimed" && I(achievement["claimed"]) == 0)
					{
						achievement["claimed"] = 1;
						Add(club, "credits", GetInt(f, "credits"));
						Add(club, "managerPoints", GetInt(f, "managerpoints"));
					}
					return new JsonObject { ["AchievementType"] = type, ["achievementsData"] = achievements.DeepClone(), ["clubData"] = club.DeepClone(), ["success"] = 1 };
				}
				case "buyDataPackSlot":
				{
					int cost = I(Rules["dataPackSlotCost"]);
					if (I(club["credits"]) < cost)
					{
						return new JsonObject { ["numPackEditSlots"] = 0, ["clubData"] = club.DeepClone() };
					}
					Add(club, "credits", -cost);
					Add(Game, "numPackEditSlots", 1);
					return new JsonObject { ["numPackEditSlots"] = Game["numPackEditSlots"].DeepClone(), ["clubData"] = club.DeepClone() };
				}
				case "changeClubName":
					club["clubName"] = Get(f, "clubName");
					Add(club, "changeNameCounter", 1);
					return new JsonObject { ["ClubName"] = club["clubName"].DeepClone(), ["ChangeNameCounter"] = club["changeNameCounter"].DeepClone() };
				case "getSupportInitialData":
					Game["numSupportMsgs"] = 0;
					return new JsonObject { ["ticketData"] = State["supportTicket"].DeepClone() };
				case "sendSupportMessage":
					return SupportMessage(f);
				case "getFixtureData":
				{
					JsonObject own = OwnMatchClub(), opponent = State["opponent"].DeepClone().AsObject();
					bool ownHome = GetInt(f, "clubID") == I(club["clubID"]);
					(ownHome ? own : opponent)["isHomeTeam"] = 1;
					(ownHome ? opponent : own)["isHomeTeam"] = 0;
					return new JsonObject { ["homeClub"] = ownHome ? own : opponent, ["awayClub"] = ownHome ? opponent : own };
				}
				case "getDataPackList":
				{
					JsonObject own = OwnPack(customer);
					return new JsonObject
					{
						["dataPackOwnID"] = own == null ? -1 : I(own["DataPackID"]),
						["packList"] = new JsonArray(DataPacks().Select(p => (JsonNode)new JsonObject { ["Name"] = p["Name"].DeepClone(), ["Rating"] = PackRating(p), ["DataPackID"] = p["DataPackID"].DeepClone() }).ToArray()),
					};
				}
				case "getDataPack":
				{
					// The clubs that play with this pack.
					JsonArray rows = new JsonArray();
					if (I(Game["dataPackID"]) == GetInt(f, "dataPackID"))
					{
						rows.Add(new JsonObject
						{
							["CustomerID"] = customer["CustomerID"].DeepClone(), ["Name"] = club["clubName"].DeepClone(), ["PlatformUsername"] = customer["PlatformUserName"].DeepClone(),
							["ClanName"] = I(club["clanID"]) == 0 ? null : club["clanName"].DeepClone(), ["Level"] = club["level"].DeepClone(), ["GamePoints"] = club["gamePoints"].DeepClone(),
						});
					}
					return new JsonObject { ["Data"] = rows };
				}
				case "setDataPack":
					if (DataPack(GetInt(f, "dataPackID")) == null)
					{
						return PackDownload(customer, 0);
					}
					Game["dataPackID"] = GetInt(f, "dataPackID");
					Game["dataPackChanged"] = 1;
					return PackDownload(customer, 1);
				case "voteDataPack":
				{
					JsonObject pack = DataPack(GetInt(f, "dataPackID"));
					if (pack == null)
					{
						return Ok(0);
					}
					pack["votes"][customer["CustomerID"].ToString()] = GetInt(f, "vote") == 1 ? 1 : 0;
					return new JsonObject { ["dataPackID"] = pack["DataPackID"].DeepClone(), ["dataPackVote"] = PackVote(pack, customer), ["dataPackRating"] = PackRating(pack), ["dataPackNumVotes"] = PackVotes(pack, 1) + PackVotes(pack, 0), ["success"] = 1 };
				}
				case "ownPackDetails":
				{
					JsonObject own = OwnPack(customer);
					return new JsonObject { ["dataPackID"] = own == null ? -1 : I(own["DataPackID"]), ["dataPackName"] = own == null ? string.Empty : (string)own["Name"] };
				}
				case "checkPack":
				{
					string name = Get(f, "dataPackName");
					JsonObject taken = DataPacks().FirstOrDefault(p => string.Equals((string)p["Name"], name, StringComparison.OrdinalIgnoreCase) && I(p["ownerCustomerID"]) != I(customer["CustomerID"]));
					return new JsonObject { ["dataPackID"] = taken == null ? -1 : I(taken["DataPackID"]), ["dataPackName"] = name };
				}
				case "editDataPack":
					return EditDataPack(f, customer);
				case "getUsersClanData":
					return ClanView(I(club["clanID"]));
				case "joinClan":
				{
					JsonObject clan = FindClan(GetInt(f, "clanId"));
					if (clan != null)
					{
						LeaveCurrentClan(customer);
						JoinClan(clan, customer, RoleMember);
					}
					return ClanView(I(club["clanID"]));
				}
				case "leaveClan":
					LeaveCurrentClan(customer);
					return new JsonObject { ["clanData"] = ClanView(0), ["bestSuitedClans"] = BestSuitedClans(), ["success"] = 1 };
				case "createClan":
					return CreateClan(f, customer);
				case "changeClanSettings":
				{
					JsonObject clan = FindClan(GetInt(f, "clanId"));
					if (clan == null)
					{
						return Ok(0);
					}
					clan["requiredTrophies"] = GetInt(f, "changeClanTrophies");
					clan["clanType"] = GetInt(f, "changeClanType");
					clan["countryCode"] = GetInt(f, "changeClanCountryCode");
					clan["description"] = Get(f, "changeClanDescription");
					clan["badgeID"] = GetInt(f, "changeClanBadgeID");
					clan["homeKitID"] = GetInt(f, "changeClanKitID");
					if (I(club["clanID"]) == I(clan["clanID"]))
					{
						club["clanBadgeID"] = clan["badgeID"].DeepClone();
					}
					return new JsonObject
					{
						["clanData"] = new JsonObject
						{
							["ClanBadgeID"] = clan["badgeID"].DeepClone(), ["ClanHomeKitID"] = clan["homeKitID"].DeepClone(), ["ClanCountryCode"] = clan["countryCode"].DeepClone(),
							["ClanRequiredTrophies"] = clan["requiredTrophies"].DeepClone(), ["ClanType"] = clan["clanType"].DeepClone(), ["ClanDescription"] = clan["description"].DeepClone(),
						},
						["success"] = 1,
					};
				}
				case "searchForClan":
				case "advancedSearchForClan":
					return SearchClans(f, action == "advancedSearchForClan");
				case "promoteClanMember":
				case "demoteClanMember":
				case "kickClanMember":
					return ChangeMember(action, f, customer);
				case "createFriendlyMessage":
				case "sendClanMessage":
				{
					JsonObject clan = FindClan(GetInt(f, "clanId"));
					if (clan == null)
					{
						return Ok(0);
					}
					JsonObject message = AddMessage(clan, action == "sendClanMessage" ? GeneralMessage : FriendlyRequestedMessage, customer, Get(f, "clanMessage"));
					message["clubName"] = Get(f, "messageClubName");
					message["roomID"] = Get(f, "roomID");
					return new JsonObject { ["success"] = 1, ["clanMessageID"] = message["clanMessageID"].DeepClone() };
				}
				case "deleteFriendlyMessages":
				{
					JsonObject clan = FindClan(GetInt(f, "clanId"));
					JsonArray messages = clan == null ? new JsonArray() : (JsonArray)clan["clanMessages"];
					int removed = 0;
					for (int i = messages.Count - 1; i >= 0; i--)
					{
						if (I(messages[i]["type"]) == FriendlyRequestedMessage && I(messages[i]["clubID"]).ToString() == Get(f, "clubID"))
						{
							messages.RemoveAt(i);
							removed++;
						}
					}
					return new JsonObject { ["success"] = 1, ["removed"] = removed };
				}
				case "sendPlayerDonation":
					return SendDonation(f, customer);
				case "sendPlayerRequestMessage":
				{
					JsonObject clan = FindClan(I(club["clanID"]));
					JsonObject player = SquadPlayer(GetInt(f, "pid"));
					if (clan != null && player != null)
					{
						JsonObject requested = player.DeepClone().AsObject();
						requested["donateProgress"] = 0;
						requested["donateTarget"] = I(Config["configPackData"][Tier(player) == 0 ? 4 : 5]["arenaData"][Arena() - 1]);
						AddMessage(clan, DonationMessage, customer, string.Empty)["requestedPlayer"] = requested;
						club["playerRequestTime"] = Now;
					}
					return SlotData();
				}
			}
			return null;
		}

		static JsonObject Ok(int success)
		{
			return new JsonObject { ["success"] = success };
		}

		// --- packs, players and rewards ---

		/// <summary>
		/// Opens a pack: a slot pack is free (or costs the open-now credits), a shop pack costs its
		/// config price; the free pack and goal pack restart their timers. The cards are drawn from
		/// the pool, the config's guaranteed superb and elite cards first.
		/// </summary>
		JsonObject BuyPack(int packLevel, int slot, int credits)
		{
			JsonObject club = Club;
			bool fromSlot = slot >= 1 && slot <= 4;
			int arena = fromSlot && I(club["slot" + slot + "PackArena"]) > 0 ? I(club["slot" + slot + "PackArena"]) : Arena();
			int price = credits > 0 ? credits : fromSlot ? 0 : PackValue(packLevel, "buyPackAmount", arena);
			JsonObject packData = new JsonObject { ["addedPlayers"] = new JsonArray(), ["levelProgressPlayers"] = new JsonArray(), ["levelProgressPlayersCount"] = new JsonArray(), ["CashBonus"] = 0, ["CreditBonus"] = 0 };
			int success = 0;
			if (packLevel >= 1 && packLevel <= ((JsonArray)Config["configPackData"]).Count && I(club["credits"]) >= price)
			{
				success = packLevel;
				Add(club, "credits", -price);
				if (fromSlot)
				{
					club["slot" + slot + "PackLevel"] = 0;
					club["slot" + slot + "PackDate"] = 0;
					club["slot" + slot + "PackArena"] = 0;
				}
				else if (packLevel == 1)
				{
					int interval = I(Rules["freePackInterval"]);
					club["freePackDate"] = Math.Max(I(club["freePackDate"]), Now - interval * I(Rules["freePacksHeld"])) + interval;
				}
				else if (packLevel == 2)
				{
					club["goalPackLevel"] = 0;
					club["goalPackDate"] = Now;
				}
				int total = PackValue(packLevel, "packCardRewardsTotal", arena);
				int elite = PackValue(packLevel, "packCardRewardsGuaranteedElite", arena);
				int superb = PackValue(packLevel, "packCardRewardsGuaranteedSuperb", arena);
				JsonArray pool = (JsonArray)State["playerPool"];
				Dictionary<int, int> cards = new Dictionary<int, int>();
				for (int i = 0; i < total; i++)
				{
					List<JsonNode> choice = i < elite ? pool.Where(p => Tier(p) == 2).ToList() : i < elite + superb ? pool.Where(p => Tier(p) == 1).ToList() : pool.ToList();
					int id = I(choice[random.Next(choice.Count)]["playerDataID"]);
					cards[id] = cards.TryGetValue(id, out int count) ? count + 1 : 1;
				}
				foreach (KeyValuePair<int, int> card in cards)
				{
					JsonObject owned = SquadPlayer(card.Key);
					if (owned == null)
					{
						NewSquadPlayer(card.Key, card.Value);
						packData["addedPlayers"].AsArray().Add(card.Key);
					}
					else
					{
						Add(owned, "levelProgress", card.Value);
						packData["levelProgressPlayers"].AsArray().Add(card.Key);
						packData["levelProgressPlayersCount"].AsArray().Add(card.Value);
					}
				}
				int cash = random.Next(PackValue(packLevel, "packCashRewardsLower", arena), PackValue(packLevel, "packCashRewardsHigher", arena) + 1);
				Add(club, "cash", cash);
				packData["CashBonus"] = cash;
			}
			return new JsonObject { ["packData"] = packData, ["playerData"] = Squad.DeepClone(), ["playerDataIDs"] = SquadIds(), ["clubData"] = club.DeepClone(), ["success"] = success };
		}

		/// <summary>Raises the player a level (level rating +2, up to the rating, as the card's preview), spending the config's cards and cash and giving its manager XP.</summary>
		JsonObject UpgradePlayer(JsonObject player)
		{
			JsonObject club = Club;
			int success = 0;
			if (player != null)
			{
				JsonObject upgrades = Upgrades(player);
				int level = I(player["level"]);
				if (level < ((JsonArray)upgrades["requiredCards"]).Count && I(player["levelProgress"]) >= I(upgrades["requiredCards"][level]) && I(club["cash"]) >= I(upgrades["requriedGold"][level]))
				{
					Add(player, "levelProgress", -I(upgrades["requiredCards"][level]));
					Add(club, "cash", -I(upgrades["requriedGold"][level]));
					Add(club, "managerPoints", I(upgrades["xpGained"][level]));
					player["level"] = level + 1;
					player["levelRating"] = Math.Min(I(player["rating"]), I(player["levelRating"]) + 2);
					success = 1;
				}
			}
			return new JsonObject { ["clubData"] = club.DeepClone(), ["playerData"] = Squad.DeepClone(), ["playerDataIDs"] = SquadIds(), ["success"] = success };
		}

		/// <summary>Releases the player; a lineup place it held goes to a squad player of the same kind (keeper or not).</summary>
		JsonObject SellPlayer(int id, JsonObject customer)
		{
			JsonObject player = SquadPlayer(id);
			if (player != null)
			{
				Squad.Remove(player);
				Club["numPlayers"] = Squad.Count;
				JsonArray lineup = (JsonArray)Game["tacticsData"]["lineup"];
				for (int i = 0; i < lineup.Count; i++)
				{
					if (I(lineup[i]) == id)
					{
						bool keeper = I(player["positionID"]) == 1;
						JsonNode stand = Squad.FirstOrDefault(p => (I(p["positionID"]) == 1) == keeper && !lineup.Any(l => I(l) == I(p["playerDataID"])));
						lineup[i] = stand == null ? 0 : I(stand["playerDataID"]);
					}
				}
			}
			JsonObject game = FullGameData(customer);
			game["success"] = player == null ? 0 : id;
			return game;
		}

		/// <summary>Buys a transfer-list player for its coin value (a multi-buy takes the card bundle at the client's multiple).</summary>
		JsonObject BuyPlayer(int id, bool multiBuy, JsonObject customer)
		{
			JsonObject club = Club;
			JsonNode offer = TransferList().FirstOrDefault(p => I(p["playerDataID"]) == id);
			int success = 0, extraInfo = 0;
			JsonArray added = new JsonArray();
			if (offer != null)
			{
				int tier = Tier(offer);
				int price = I(offer["coinValue"]) * (multiBuy ? (tier == 0 ? 90 : 9) : 1);
				int cards = multiBuy ? I(Rules["multiBuyCards"][tier]) : 1;
				if (I(club["cash"]) >= price)
				{
					Add(club, "cash", -price);
					JsonObject owned = SquadPlayer(id);
					if (owned == null)
					{
						NewSquadPlayer(id, cards);
						added.Add(id);
						extraInfo = cards - 1;
					}
					else
					{
						Add(owned, "levelProgress", cards);
						extraInfo = cards;
					}
					success = id;
				}
			}
			JsonObject game = FullGameData(customer);
			game["packData"] = new JsonObject { ["addedPlayers"] = added, ["levelProgressPlayers"] = new JsonArray(), ["levelProgressPlayersCount"] = new JsonArray(), ["CashBonus"] = 0, ["CreditBonus"] = 0 };
			game["success"] = success;
			game["extraInfo"] = extraInfo;
			return game;
		}

		/// <summary>Marks the challenge (index in challengeData) complete and gives the rewards the client shows for it.</summary>
		JsonObject ClaimChallenge(int index)
		{
			JsonObject club = Club;
			JsonArray challenges = (JsonArray)Game["challengeData"];
			int success = -1;
			if (index >= 0 && index < challenges.Count && I(challenges[index]["completed"]) == 0)
			{
				int row = index % 6, arena = index / 6 + 1;
				challenges[index]["completed"] = 1;
				Add(club, "credits", I(Rules["challengeRewards"]["credits"][row]) * arena);
				Add(club, "managerPoints", I(Rules["challengeRewards"]["managerPoints"][row]) * arena);
				success = index;
			}
			return new JsonObject { ["success"] = success, ["challengeData"] = challenges.DeepClone(), ["clubData"] = club.DeepClone() };
		}

		/// <summary>The club as a match side (MPClubData).</summary>
		JsonObject OwnMatchClub()
		{
			JsonObject club = Club;
			return new JsonObject
			{
				["clubID"] = club["clubID"].DeepClone(), ["clubName"] = club["clubName"].DeepClone(), ["managerLevel"] = club["level"].DeepClone(), ["gamePoints"] = club["gamePoints"].DeepClone(),
				["clanName"] = I(club["clanID"]) == 0 ? string.Empty : club["clanName"].DeepClone(), ["clanBadgeID"] = club["clanBadgeID"].DeepClone(), ["score"] = 0,
				["tacticsData"] = Game["tacticsData"].DeepClone(), ["playerData"] = Squad.DeepClone(),
			};
		}

		/// <summary>A message with the first name starts a new ticket; later ones join the open ticket. The answer carries the new message only.</summary>
		JsonObject SupportMessage(Dictionary<string, string> f)
		{
			JsonObject ticket = (JsonObject)State["supportTicket"];
			if (f.ContainsKey("supportname") || I(ticket["ticketID"]) == 0)
			{
				ticket["ticketID"] = I(ticket["ticketID"]) + 1;
				ticket["status"] = 1;
				ticket["name"] = Get(f, "supportname");
				ticket["messages"] = new JsonArray();
			}
			JsonObject message = new JsonObject { ["isCust"] = true, ["message"] = Get(f, "supportmessage"), ["timestamp"] = Now };
			((JsonArray)ticket["messages"]).Add(message);
			ticket["lastMessageTime"] = Now;
			return new JsonObject
			{
				["ticketData"] = new JsonObject { ["ticketID"] = ticket["ticketID"].DeepClone(), ["lastMessageTime"] = ticket["lastMessageTime"].DeepClone(), ["status"] = ticket["status"].DeepClone(), ["messages"] = new JsonArray(message.DeepClone()) }
			};
		}

		// --- data packs ---

		IEnumerable<JsonObject> DataPacks()
		{
			return ((JsonArray)State["dataPacks"]).Select(p => p.AsObject());
		}

		JsonObject DataPack(int id)
		{
			return DataPacks().FirstOrDefault(p => I(p["DataPackID"]) == id);
		}

		JsonObject OwnPack(JsonObject customer)
		{
			return DataPacks().FirstOrDefault(p => I(p["ownerCustomerID"]) == I(customer["CustomerID"]));
		}

		int PackVotes(JsonObject pack, int vote)
		{
			return I(pack[vote == 1 ? "likes" : "dislikes"]) + pack["votes"].AsObject().Count(v => I(v.Value) == vote);
		}

		/// <summary>The share of likes among all votes, in percent.</summary>
		int PackRating(JsonObject pack)
		{
			int likes = PackVotes(pack, 1), all = likes + PackVotes(pack, 0);
			return all == 0 ? 0 : (int)Math.Round(100.0 * likes / all);
		}

		/// <summary>This customer's vote: 1 like, 0 dislike, -1 none.</summary>
		int PackVote(JsonObject pack, JsonObject customer)
		{
			JsonNode vote = pack["votes"][customer["CustomerID"].ToString()];
			return vote == null ? -1 : I(vote);
		}

		/// <summary>The current pack as DPDataDownload.</summary>
		JsonObject PackDownload(JsonObject customer, int success)
		{
			JsonObject pack = DataPack(I(Game["dataPackID"]));
			JsonObject own = OwnPack(customer);
			return new JsonObject
			{
				["pack"] = pack["pack"].DeepClone(), ["dataPackID"] = pack["DataPackID"].DeepClone(), ["Name"] = pack["Name"].DeepClone(),
				["dataPackVote"] = PackVote(pack, customer), ["dataPackRating"] = PackRating(pack), ["dataPackOwnID"] = own == null ? -1 : I(own["DataPackID"]),
				["dataPackNumVotes"] = PackVotes(pack, 1) + PackVotes(pack, 0), ["dataPackChanged"] = Game["dataPackChanged"].DeepClone(),
				["numPackEditSlots"] = Game["numPackEditSlots"].DeepClone(), ["success"] = success,
			};
		}

		/// <summary>Saves the customer's own pack (made from the current one on first save, using up an edit slot per save) and plays with it.</summary>
		JsonObject EditDataPack(Dictionary<string, string> f, JsonObject customer)
		{
			JsonObject own = OwnPack(customer);
			if (I(Game["numPackEditSlots"]) <= 0)
			{
				return PackDownload(customer, 0);
			}
			Add(Game, "numPackEditSlots", -1);
			if (own == null)
			{
				own = new JsonObject
				{
					["DataPackID"] = DataPacks().Max(p => I(p["DataPackID"])) + 1, ["ownerCustomerID"] = customer["CustomerID"].DeepClone(),
					["likes"] = 0, ["dislikes"] = 0, ["votes"] = new JsonObject(), ["pack"] = DataPack(I(Game["dataPackID"]))["pack"].DeepClone(),
				};
				((JsonArray)State["dataPacks"]).Add(own);
			}
			own["Name"] = Get(f, "dataPackName");
			foreach (JsonNode entry in (JsonArray)own["pack"])
			{
				string id = I(entry["PlayerDataID"]).ToString();
				foreach (KeyValuePair<string, string> field in new Dictionary<string, string> { ["fn-"] = "Forename", ["ln-"] = "Surname", ["url-"] = "ImageURL", ["urla-"] = "ImageURLAction" })
				{
					if (f.ContainsKey(field.Key + id))
					{
						entry[field.Value] = f[field.Key + id];
					}
				}
			}
			Game["dataPackID"] = own["DataPackID"].DeepClone();
			Game["dataPackChanged"] = 1;
			return PackDownload(customer, 1);
		}

		// --- clans ---

		JsonObject FindClan(int id)
		{
			return ((JsonArray)State["clans"]).Select(c => c.AsObject()).FirstOrDefault(c => I(c["clanID"]) == id);
		}

		/// <summary>A clan as ClanData, with its score, member count and online count worked out; clan 0 is "no clan".</summary>
		JsonObject ClanView(int id)
		{
			JsonObject clan = FindClan(id);
			if (clan == null)
			{
				return new JsonObject
				{
					["clanID"] = 0, ["clanName"] = string.Empty, ["description"] = string.Empty, ["badgeID"] = 0, ["homeKitID"] = 0, ["countryCode"] = 0, ["clanType"] = 0,
					["requiredTrophies"] = 0, ["clanScore"] = 0, ["numClanMembers"] = 0, ["onlineCount"] = 0, ["clanMembers"] = new JsonArray(), ["clanMessages"] = new JsonArray(),
				};
			}
			JsonObject view = clan.DeepClone().AsObject();
			JsonArray members = (JsonArray)view["clanMembers"];
			foreach (JsonNode member in members)
			{
				if (I(member["clubID"]) == I(Club["clubID"]))
				{
					member["clubName"] = Club["clubName"].DeepClone();
					member["gamePoints"] = Club["gamePoints"].DeepClone();
				}
			}
			HashSet<int> online = new HashSet<int>(Sessions.Select(s => I(s.Value)));
			view["clanScore"] = members.Sum(m => I(m["gamePoints"]));
			view["numClanMembers"] = members.Count;
			view["onlineCount"] = members.Count(m => online.Contains(I(m["customerID"])));
			return view;
		}

		/// <summary>Open or invite clans, other than the club's own, whose trophy requirement the club meets, best first.</summary>
		JsonArray BestSuitedClans()
		{
			int gamePoints = I(Club["gamePoints"]), own = I(Club["clanID"]);
			return new JsonArray(((JsonArray)State["clans"])
				.Where(c => I(c["clanID"]) != own && I(c["clanType"]) != 2 && I(c["requiredTrophies"]) <= gamePoints)
				.Select(c => ClanView(I(c["clanID"])))
				.OrderByDescending(c => I(c["clanScore"])).Take(5)
				.Select(c => { c["clanMessages"] = new JsonArray(); return (JsonNode)c; }).ToArray());
		}

		JsonObject AddMessage(JsonObject clan, int type, JsonObject customer, string text)
		{
			int id = I(State["nextClanMessageID"]);
			State["nextClanMessageID"] = id + 1;
			JsonObject message = new JsonObject
			{
				["clanMessageID"] = id, ["type"] = type, ["customerID"] = customer["CustomerID"].DeepClone(), ["clubID"] = Club["clubID"].DeepClone(), ["clubName"] = Club["clubName"].DeepClone(),
				["message"] = text, ["date"] = Now, ["gamePoints"] = Club["gamePoints"].DeepClone(), ["roomID"] = string.Empty,
			};
			((JsonArray)clan["clanMessages"]).Add(message);
			return message;
		}

		void JoinClan(JsonObject clan, JsonObject customer, int role)
		{
			JsonObject club = Club;
			((JsonArray)clan["clanMembers"]).Add(new JsonObject
			{
				["customerID"] = customer["CustomerID"].DeepClone(), ["clubID"] = club["clubID"].DeepClone(), ["clubName"] = club["clubName"].DeepClone(),
				["gamePoints"] = club["gamePoints"].DeepClone(), ["clanRoleID"] = role,
			});
			club["clanID"] = clan["clanID"].DeepClone();
			club["clanName"] = clan["clanName"].DeepClone();
			club["clanBadgeID"] = clan["badgeID"].DeepClone();
			club["clanRoleID"] = role;
			AddMessage(clan, JoinMessage, customer, (string)club["clubName"] + " joined the club");
		}

		void LeaveCurrentClan(JsonObject customer)
		{
			JsonObject club = Club;
			JsonObject clan = FindClan(I(club["clanID"]));
			if (clan != null)
			{
				JsonArray members = (JsonArray)clan["clanMembers"];
				members.Remove(members.FirstOrDefault(m => I(m["clubID"]) == I(club["clubID"])));
				AddMessage(clan, LeaveMessage, customer, (string)club["clubName"] + " left the club");
			}
			club["clanID"] = 0;
			club["clanName"] = string.Empty;
			club["clanBadgeID"] = 0;
			club["clanRoleID"] = 0;
		}

		JsonObject CreateClan(Dictionary<string, string> f, JsonObject customer)
		{
			JsonObject club = Club;
			int cost = I(Rules["createClanCost"]);
			if (I(club["credits"]) >= cost)
			{
				Add(club, "credits", -cost);
				LeaveCurrentClan(customer);
				JsonObject clan = new JsonObject
				{
					["clanID"] = ((JsonArray)State["clans"]).Max(c => I(c["clanID"])) + 1, ["clanName"] = Get(f, "createClanName"), ["description"] = Get(f, "clanDescription"),
					["badgeID"] = GetInt(f, "clanBadgeID"), ["homeKitID"] = GetInt(f, "clanHomeKitID"), ["countryCode"] = GetInt(f, "clanCountryCode"), ["clanType"] = GetInt(f, "clanType"),
					["requiredTrophies"] = GetInt(f, "clanTrophies"), ["clanMembers"] = new JsonArray(), ["clanMessages"] = new JsonArray(),
				};
				((JsonArray)State["clans"]).Add(clan);
				JoinClan(clan, customer, RoleLeader);
			}
			return new JsonObject { ["clanData"] = ClanView(I(club["clanID"])), ["clanRoleID"] = club["clanRoleID"].DeepClone(), ["clubData"] = club.DeepClone() };
		}

		JsonObject SearchClans(Dictionary<string, string> f, bool advanced)
		{
			string name = Get(f, "searchClanName");
			IEnumerable<JsonObject> found = ((JsonArray)State["clans"]).Select(c => ClanView(I(c["clanID"])))
				.Where(c => ((string)c["clanName"]).Contains(name, StringComparison.OrdinalIgnoreCase));
			if (advanced)
			{
				int points = GetInt(f, "searchClanPoints"), min = GetInt(f, "searchMinMembers"), max = GetInt(f, "searchMaxMembers"), country = GetInt(f, "searchClanCountryCode");
				found = found.Where(c => I(c["clanScore"]) >= points && I(c["numClanMembers"]) >= min && (max == 0 || I(c["numClanMembers"]) <= max) && (country == 0 || I(c["countryCode"]) == country));
			}
			return new JsonObject
			{
				["Data"] = new JsonArray(found.Select(c => (JsonNode)new JsonObject
				{
					["ClanID"] = c["clanID"].DeepClone(), ["ClanBadgeID"] = c["badgeID"].DeepClone(), ["ClanName"] = c["clanName"].DeepClone(), ["ClanPoints"] = c["clanScore"].DeepClone(),
				}).ToArray())
			};
		}

		/// <summary>Promote and demote set the member's role to the posted one; kick removes the member. Each leaves a clan message.</summary>
		JsonObject ChangeMember(string action, Dictionary<string, string> f, JsonObject customer)
		{
			JsonObject clan = FindClan(GetInt(f, "clanId"));
			JsonArray members = clan == null ? new JsonArray() : (JsonArray)clan["clanMembers"];
			JsonNode member = members.FirstOrDefault(m => I(m["customerID"]) == GetInt(f, "custIdRoles"));
			if (member == null)
			{
				return Ok(0);
			}
			string name = Get(f, "clubName");
			if (action == "kickClanMember")
			{
				members.Remove(member);
				AddMessage(clan, KickMessage, customer, name + " was removed by " + Get(f, "clubNameKicker"));
			}
			else
			{
				member["clanRoleID"] = GetInt(f, "clanRoleID");
				bool promote = action == "promoteClanMember";
				AddMessage(clan, promote ? PromoteMessage : DemoteMessage, customer, name + (promote ? " was promoted by " + Get(f, "clubNamePromoter") : " was demoted by " + Get(f, "clubNameDemoter")));
			}
			return Ok(1);
		}

		/// <summary>
		/// Sends XP of the donor's own card to a clan member's request. The answer's clubData is the
		/// club before the cash and manager point reward, which the client adds itself from
		/// cashIncrease and managerPtsIncrease.
		/// </summary>
		JsonObject SendDonation(Dictionary<string, string> f, JsonObject customer)
		{
			JsonObject club = Club;
			JsonObject donation = (JsonObject)Rules["donation"];
			int pid = GetInt(f, "pid"), xp = I(donation["xp"]);
			JsonObject clan = FindClan(GetInt(f, "clanId"));
			JsonArray messages = clan == null ? new JsonArray() : (JsonArray)clan["clanMessages"];
			int row = GetInt(f, "mdID");
			JsonNode message = row >= 0 && row < messages.Count && I(messages[row]["type"]) == DonationMessage && I(messages[row]["requestedPlayer"]["playerDataID"]) == pid
				? messages[row]
				: messages.FirstOrDefault(m => I(m["type"]) == DonationMessage && I(m["requestedPlayer"]["playerDataID"]) == pid);
			JsonObject donor = SquadPlayer(pid);
			JsonObject answer = new JsonObject
			{
				["clanMessageID"] = message == null ? 0 : I(message["clanMessageID"]), ["customerID"] = message == null ? 0 : I(message["customerID"]), ["PlayerDataID"] = pid,
				["XPMax"] = message == null ? 0 : I(message["requestedPlayer"]["donateTarget"]), ["removeMessage"] = 0,
			};
			if (message == null || donor == null || I(donor["levelProgress"]) < xp)
			{
				answer["success"] = 0;
				answer["message"] = message == null ? "This request is no longer open." : "You need " + xp + " cards of this player to donate.";
				answer["XPAlreadyDonatedTotal"] = message == null ? 0 : I(message["requestedPlayer"]["donateProgress"]);
				answer["donationData"] = Game["donationData"].DeepClone();
				answer["clubData"] = club.DeepClone();
				return answer;
			}
			Add(donor, "levelProgress", -xp);
			Add((JsonObject)message["requestedPlayer"], "donateProgress", xp);
			JsonObject sent = (JsonObject)Game["donationData"];
			int messageId = I(message["clanMessageID"]);
			int index = ((JsonArray)sent["clanMessageID"]).Select(I).ToList().IndexOf(messageId);
			if (index < 0)
			{
				sent["clanMessageID"].AsArray().Add(messageId);
				sent["playerRequestID"].AsArray().Add(pid);
				sent["xPSent"].AsArray().Add(0);
				index = sent["xPSent"].AsArray().Count - 1;
			}
			sent["xPSent"][index] = I(sent["xPSent"][index]) + xp;
			Add(club, "donatedTotal", I(donation["donatedTotal"]));
			answer["clubData"] = club.DeepClone();
			Add(club, "cash", I(donation["cash"]));
			Add(club, "managerPoints", I(donation["managerPoints"]));
			int progress = I(message["requestedPlayer"]["donateProgress"]);
			if (progress >= I(message["requestedPlayer"]["donateTarget"]))
			{
				messages.Remove(message);
				answer["removeMessage"] = 1;
			}
			answer["success"] = 1;
			answer["message"] = string.Empty;
			answer["XPAlreadyDonatedTotal"] = progress;
			answer["cashIncrease"] = I(donation["cash"]);
			answer["managerPtsIncrease"] = I(donation["managerPoints"]);
			answer["donationData"] = sent.DeepClone();
			return answer;
		}
	}
}
