using System;
using System.Collections.Generic;

// Reads the game's data tables (TextAssets in Resources) into a grid of cells.
public class CSVReader
{
	/**
	 * Splits CSV text into a grid indexed [column, row]: cells are separated by commas, lines by
	 * line breaks, and empty lines (the one after the last line break) are skipped. Row 0 is the
	 * header line. The grid has one more row than there are lines, its cells null, because
	 * GameController.readData reads rows 1 .. GetUpperBound(1) - 1: every data line.
	 */
	public static string[,] SplitCsvGrid(string csvText)
	{
		List<string[]> lines = new List<string[]>();
		int width = 0;
		foreach (string line in csvText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] cells = line.Split(',');
			lines.Add(cells);
			width = Math.Max(width, cells.Length);
		}

		string[,] grid = new string[width, lines.Count + 1];
		for (int y = 0; y < lines.Count; y++)
		{
			for (int x = 0; x < lines[y].Length; x++)
			{
				grid[x, y] = lines[y][x];
			}
		}
		return grid;
	}
}
