/// <summary>
/// Holds four formations of seven positions each as integer pairs, with the outer index 0 to 3
/// selecting the formation. Every formation starts with {3, 0}, and every second value is 0, 2, 5
/// or 8.
/// </summary>
public class formationdata {
	//Player positions for each formation
	public int[][][] arenaFormations = new int[][][] {
		new int[][] { new int[] {3, 0}, new int[] {2, 2}, new int[] {4, 2}, new int[] {1, 5}, new int[] {3, 5}, new int[] {5, 5}, new int[] {3, 8} },
		new int[][] { new int[] {3, 0}, new int[] {2, 2}, new int[] {4, 2}, new int[] {1, 5}, new int[] {5, 5}, new int[] {2, 8}, new int[] {4, 8} },
		new int[][] { new int[] {3, 0}, new int[] {2, 2}, new int[] {4, 2}, new int[] {3, 5}, new int[] {1, 8}, new int[] {3, 8}, new int[] {5, 8} },
		new int[][] { new int[] {3, 0}, new int[] {1, 2}, new int[] {5, 2}, new int[] {3, 2}, new int[] {2, 5}, new int[] {4, 5}, new int[] {3, 8} }
	};
}
