using UnityEngine;

// the culling grid: the ground plane (x, z) cut into square cells, numbered row-major (row = z, column = x).
// CObjectManager keeps one object list per cell, CObject/CZombie cache their cell's edges.
public static class GridCulling {

	public static float cellSize = 100.0f;			// bigger than the camera's 80 unit look-ahead
	public static float minExtent = -2000.0f;		// same on both axes
	public static float maxExtent = 2000.0f;
	public static int cellsPerSide = 40;

	public static bool initialised = false;
	public static int size = 0;						// number of cells

	// edges of the last cell returned by getGridForPosition
	public static float lowBoundX = 0.0f;
	public static float highBoundX = 0.0f;
	public static float lowBoundY = 0.0f;			// z
	public static float highBoundY = 0.0f;

	public static void initialise() {
		cellsPerSide = (int)System.Math.Ceiling((maxExtent - minExtent) / cellSize);
		size = cellsPerSide * cellsPerSide;
		initialised = true;
	}

	// a position past the edge takes the edge cell; no cell (-1) before initialise
	public static int getGridForPosition(float x, float z) {
		if (!initialised) return -1;
		int column = cellFor(x);
		int row = cellFor(z);
		lowBoundX = minExtent + column * cellSize;
		highBoundX = lowBoundX + cellSize;
		lowBoundY = minExtent + row * cellSize;
		highBoundY = lowBoundY + cellSize;
		return row * cellsPerSide + column;
	}

	private static int cellFor(float v) {
		int cell = (int)System.Math.Floor((v - minExtent) / cellSize);
		if (cell < 0) cell = 0;
		if (cell > cellsPerSide - 1) cell = cellsPerSide - 1;
		return cell;
	}
}
