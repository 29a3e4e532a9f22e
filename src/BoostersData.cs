/*
 * Holds a list of boosters; Amount sums their counts, giving zero when empty.
 */
using System.Collections.Generic;
using System.Linq;

public class BoostersData {
	public List<Booster> boosters = new List<Booster> ();

	public int Amount () {
		return boosters.Sum (b => b.count);
	}
}
