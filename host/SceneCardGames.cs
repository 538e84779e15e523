// The parts of the pizza, poker, blackjack and fruit panels that their code reads: the live
// children it runs, the templates it clones and the list entries it indexes, in their plainest
// form (no art, no layout), counted from what the code reads and from the config tables.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scene
    {
        /// <summary>The fruit each bet button covers: a big fruit with its small ones (FruitPanel.GetBigRewardType), the three BARs together.</summary>
        private static readonly FruitType[][] FruitBets =
        {
            new[] { FruitType.Apple },
            new[] { FruitType.Orange, FruitType.SmallOrange },
            new[] { FruitType.Papaya, FruitType.SmallPapaya },
            new[] { FruitType.Bell, FruitType.SmallBell },
            new[] { FruitType.Obneren, FruitType.SmallObneren },
            new[] { FruitType.Star, FruitType.SmallStar },
            new[] { FruitType.DoubleSeven, FruitType.SmallDoubleSeven },
            new[] { FruitType.BAR, FruitType.MediumBAR, FruitType.SmallBAR },
        };

        static partial void BuildCardGames(UIManager ui)
        {
            BuildPizza(ui.LittleGameBigPizza.GetComponent<PizzaGameManager>());
            BuildPoker(ui.LittleGamePoker.GetComponent<PokerGameManager>());
            BuildBlackjack(ui.LittleGame21Point.GetComponent<LittleGamePanel>());
            BuildFruit(ui.LittleGameFruit.GetComponent<FruitPanel>());
        }

        /// <summary>
        /// The panel's rectangle (a pizza leaves below its height), the drag area (its width
        /// bounds the pizzas) holding the pizzas' default position, the click area, the reward
        /// frame, and a pizza prefab for each level 0-9 (a merge stops at 9), tagged "Pizza",
        /// kept under an inactive holder.
        /// </summary>
        private static void BuildPizza(PizzaGameManager pizza)
        {
            pizza.gameObject.AddComponent<RectTransform>();
            pizza.DragArea = Child(pizza.transform, "DragArea", typeof(RectTransform)).transform;
            pizza.DefaultPos = Child(pizza.DragArea, "DefaultPos").transform;
            Child(pizza.transform, "ClickArea", typeof(PizzaClickArea));
            pizza.pizzaRewardFrame = Child(pizza.transform, "RewardFrame", typeof(PizzaGetReward)).GetComponent<PizzaGetReward>();
            var prefabs = Child(pizza.transform, "PizzaPrefabs");
            prefabs.SetActive(false);
            pizza.PizzaPrefabs = Enumerable.Range(0, 10).Select(level =>
            {
                var go = Child(prefabs.transform, "Pizza" + level, typeof(RectTransform), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Pizza));
                go.tag = "Pizza";
                go.GetComponent<Pizza>().level = level;
                return go;
            }).ToArray();
        }

        /// <summary>
        /// Six seats (seat 4 the player's, the others' cards face down), each with its card-type
        /// label under a parent, its action text and the five money piles of its thresholds; a
        /// difficulty toggle with its "image" for each PokeConfig row; the deck's two flying
        /// cards; the board's five card slots; the start button's label; the follow button's
        /// three parts and "AllIn"; a slot with its light for each of the seven stars; the reward
        /// panel.
        /// </summary>
        private static void BuildPoker(PokerGameManager poker)
        {
            for (int i = 0; i < 6; i++)
            {
                var seat = Child(poker.transform, "Player" + i, typeof(PokePlayer)).GetComponent<PokePlayer>();
                seat.index = i;
                seat.isBackCard = i != 4;
                Set(seat, "txtCardType", Child(Child(seat.transform, "CardType").transform, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Set(seat, "ActionShow", Child(seat.transform, "ActionShow").transform);
                Child(Get<Transform>(seat, "ActionShow"), "Text", typeof(TextMeshProUGUI));
                Get<List<Sprite>>(seat, "lstMoneyPileSprites").AddRange(Enumerable.Range(0, 5).Select(k => Resources.Load<Sprite>("MoneyPile" + k)));
                poker.lstPlayers.Add(seat);
            }
            foreach (PokeConfig difficulty in ConfigLoader.GetConfigsList<PokeConfig>())
            {
                var toggle = Child(poker.transform, "Difficulty" + difficulty.HardLevel, typeof(Toggle));
                Child(toggle.transform, "image");
                Get<List<Toggle>>(poker, "togDifflst").Add(toggle.GetComponent<Toggle>());
            }
            Transform deck = Child(poker.transform, "CardDeck").transform;
            Transform board = Child(poker.transform, "PublicCards").transform;
            Transform stars = Child(poker.transform, "Stars").transform;
            Set(poker, "CardDeck", deck);
            Set(poker, "tranPublicCards", board);
            Set(poker, "StarsPar", stars);
            for (int i = 0; i < 2; i++)
            {
                Child(deck, "Card" + i);
            }
            for (int i = 0; i < 5; i++)
            {
                Child(board, "Card" + i, typeof(Image));
            }
            for (int star = 1; star <= 7; star++)
            {
                Child(Child(stars, "Star" + star).transform, "Light");
            }
            Child(Get<Button>(poker, "btnStart").transform, "Text", typeof(TextMeshProUGUI));
            Transform follow = Get<Button>(poker, "btnFollow").transform;
            for (int i = 0; i < 3; i++)
            {
                Child(follow, "Part" + i);
            }
            Child(follow, "AllIn");
            var reward = Child(poker.transform, "RewardPanel", typeof(PokeRewardPanel));
            reward.SetActive(false);
            Set(reward.GetComponent<PokeRewardPanel>(), "uiGroup", EM_UIGroup.PokeRewardPanel);
            Set(poker, "RewardPanel", reward.GetComponent<PokeRewardPanel>());
        }

        /// <summary>A star for each win of the streak (five, ConstConfig 51-55).</summary>
        private static void BuildBlackjack(LittleGamePanel blackjack)
        {
            for (int i = 0; i < 5; i++)
            {
                blackjack.lstStars.Add(Child(blackjack.transform, "Star" + i).transform);
            }
        }

        /// <summary>
        /// A board tile for each row of the fruit table (FruitRatioConfig group 1) with its type
        /// and ratio, a bet button for each big fruit, and the reward popup.
        /// </summary>
        private static void BuildFruit(FruitPanel fruit)
        {
            Transform items = Child(fruit.transform, "FruitItems").transform;
            Transform bets = Child(fruit.transform, "FruitSelects").transform;
            Set(fruit, "fruitItemParent", items);
            Set(fruit, "fruitSelectParent", bets);
            foreach (FruitRatioConfig ratio in ConfigLoader.GetConfigsList<FruitRatioConfig>().FindAll(x => x.GroupId == 1))
            {
                var item = Child(items, ratio.Type.ToString(), typeof(FruitItem)).GetComponent<FruitItem>();
                item.type = ratio.Type;
                item.count = ratio.Ratio;
            }
            foreach (FruitType[] types in FruitBets)
            {
                Child(bets, types[0] + "Bet", typeof(FruitSelect)).GetComponent<FruitSelect>().types = types.ToList();
            }
            Set(fruit, "fruitGetReward", Child(fruit.transform, "GetReward", typeof(FruitGetReward)).GetComponent<FruitGetReward>());
        }
    }
}
