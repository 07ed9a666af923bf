using System.Collections.Generic;
using System.Text;

// Reads the game's data tables (TextAssets in Resources) into a grid of cells.
public class CSVReader
{
	/**
	 * Splits CSV text into a grid indexed [column, row]. Row 0 is the header line.
	 *
	 * Shape: one row per non-blank line, plus one more row at the end whose cells are all null.
	 * GameController.readData sizes its lists as GetUpperBound(1) - 1 and reads rows
	 * 1 .. GetUpperBound(1) - 1, so with that extra row every data line is read. Example: a header
	 * and 3 data lines give a grid of 5 rows, GetUpperBound(1) = 4, rows 1 to 3 read into 3 slots.
	 *
	 * Columns: the widest line sets the width. A cell a line does not reach is empty.
	 * Cells: separated by commas; surrounding spaces are trimmed; an empty cell is string.Empty.
	 * A cell may be quoted ("..."): it can then hold commas, line breaks and doubled quotes ("")
	 * for a quote, and its text is kept as written.
	 * Blank lines, and lines whose every cell is empty (such as ",,,,"), are skipped wherever
	 * they are, a trailing line break included. Windows line breaks and a leading BOM are fine.
	 */
	public static string[,] SplitCsvGrid(string csvText)
	{
		List<string[]> lines = ReadLines(csvText ?? string.Empty);

		int width = 1;
		for (int y = 0; y < lines.Count; y++)
		{
			if (lines[y].Length > width)
			{
				width = lines[y].Length;
			}
		}

		// Even empty text gives a grid the loops can take: no header, no data rows.
		int rows = lines.Count > 0 ? lines.Count : 1;
		string[,] grid = new string[width, rows + 1];

		for (int y = 0; y < lines.Count; y++)
		{
			for (int x = 0; x < width; x++)
			{
				grid[x, y] = x < lines[y].Length ? lines[y][x] : string.Empty;
			}
		}

		return grid;
	}

	private static List<string[]> ReadLines(string text)
	{
		List<string[]> lines = new List<string[]>();
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();

		bool quoted = false;      // the current cell started with a quote
		bool inQuotes = false;    // inside the quotes of the current cell
		bool afterQuotes = false; // past the closing quote of the current cell

		int start = 0;
		if (text.Length > 0 && text[0] == '\uFEFF')
		{
			start = 1;
		}

		for (int i = start; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';

			if (inQuotes)
			{
				if (i == text.Length)
				{
					// An unclosed quote runs to the end of the text.
					inQuotes = false;
					afterQuotes = true;
				}
				else if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
						afterQuotes = true;
					}
					continue;
				}
				else
				{
					cell.Append(c);
					continue;
				}
			}

			if (c == ',' || c == '\n')
			{
				cells.Add(quoted ? cell.ToString() : cell.ToString().Trim());
				cell.Length = 0;
				quoted = false;
				afterQuotes = false;

				if (c == '\n')
				{
					if (!AllEmpty(cells))
					{
						lines.Add(cells.ToArray());
					}
					cells.Clear();
				}
			}
			else if (c == '"' && !quoted && cell.ToString().Trim().Length == 0)
			{
				// Spaces before an opening quote are not part of the cell.
				cell.Length = 0;
				quoted = true;
				inQuotes = true;
			}
			else if (c == '\r')
			{
				// Part of a Windows line break.
			}
			else if (afterQuotes)
			{
				// Spaces after a closing quote are dropped, other text is kept: "ab"c reads as abc.
				if (!char.IsWhiteSpace(c))
				{
					cell.Append(c);
				}
			}
			else
			{
				cell.Append(c);
			}
		}

		return lines;
	}

	private static bool AllEmpty(List<string> cells)
	{
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i].Length > 0)
			{
				return false;
			}
		}
		return true;
	}
}
