/*
 * Picks items at random in proportion to integer weights. Draw sums the weights, takes a random
 * number below that sum, and walks the list adding weights until the running total passes it. The
 * multi-pick overload repeats this on a shrinking copy, and IsWin builds a two-lot list from win
 * and loss weights.
 */
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Services
{
    public class LotteryService
    {
        public LotteryService()
        {
        }

        public Lot<T> Draw<T>(List<Lot<T>> lots)
        {
            int sum = this.Sum<T>(lots);
            // Unity's integer Range excludes its upper bound, so with weights 3 and 7 a roll of 0
            // to 2 selects the first lot and a roll of 3 to 9 selects the second.
            int num2 = UnityEngine.Random.Range(0, sum);
            int num3 = 0;
            Lot<T> lot = null;
            for (int i = 0; i < lots.Count; i++)
            {
                Lot<T> lot2 = lots[i];
                num3 += lot2.Weight;
                if (num3 > num2)
                {
                    lot = lot2;
                    break;
                }
            }
            // An empty list leaves no match, so null is returned.
            return lot;
        }

        public List<Lot<T>> Draw<T>(List<Lot<T>> lots, int max)
        {
            List<Lot<T>> list = new List<Lot<T>>();
            if ((lots.Count == 0) || (max <= 0))
            {
                return list;
            }
            List<Lot<T>> list2 = new List<Lot<T>>(lots);
            for (int i = 0; i < max; i++)
            {
                if (list2.Count == 0)
                {
                    break;
                }
                Lot<T> item = this.Draw<T>(list2);
                list.Add(item);
                // Removing each drawn lot from the copy keeps a lot from being picked twice, while
                // the caller's list stays unchanged.
                list2.Remove(item);
            }
            return list;
        }

        public bool IsWin(int weight)
        {
            // Weights here are out of 10000, so a weight of 250 wins on rolls 0 to 249, about 2.5%
            // of the time.
            return IsWin(weight, 10000);
        }

        public bool IsWin(int weight, int totalWeight)
        {
            var lots = new List<Lot<bool>>();
            var lot1 = new Lot<bool>(true, weight);
            var lot2 = new Lot<bool>(false, totalWeight - weight);
            lots.Add(lot1);
            lots.Add(lot2);
            var result = this.Draw(lots);
            return result.Item;
        }

        private int Sum<T>(List<Lot<T>> lots)
        {
            int num = 0;
            for (int i = 0; i < lots.Count; i++)
            {
                Lot<T> lot = lots[i];
                num += lot.Weight;
            }
            return num;
        }

        public class Lot<T>
        {
            public Lot(T item, int weight)
            {
                this.Item = item;
                this.Weight = weight;
            }

            public T Item { get; private set; }

            public int Weight { get; private set; }
        }
    }
}
