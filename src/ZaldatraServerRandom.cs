using System.Collections.Generic;

/// <summary>
/// Seeded pseudo-random sequence for battles: the same seed gives the same deck order and play
/// slots. The game server's own generator is not known, so this is a plain xorshift32 generator;
/// a battle replayed here matches itself, not necessarily the server.
/// </summary>
public class ZaldatraServerRandom {
	private uint state;

	public ZaldatraServerRandom(int seed) {
		state = (uint)seed;
		if (state == 0) {
			state = 0x9E3779B9u;
		}
	}

	private uint NextUInt() {
		state ^= state << 13;
		state ^= state >> 17;
		state ^= state << 5;
		return state;
	}

	/// <summary>
	/// A number from 0 up to, but not including, maximum (0 when maximum is 1 or less).
	/// </summary>
	public int GetRandomInt(int maximum) {
		if (maximum <= 1) {
			return 0;
		}
		return (int)(NextUInt() % (uint)maximum);
	}

	/// <summary>
	/// Fisher-Yates shuffle in place.
	/// </summary>
	public void ShuffleList<T>(ref List<T> list) {
		for (int i = list.Count - 1; i > 0; --i) {
			int j = GetRandomInt(i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
