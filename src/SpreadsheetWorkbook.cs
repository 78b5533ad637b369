using System.Globalization;

/// <summary>
/// The cells of a spreadsheet workbook as text, read by sheet, row and column (all from 0). A cell
/// that is missing or does not parse reads as "" or 0.
/// </summary>
public class SpreadsheetWorkbook
{
	private readonly string[][][] sheets;

	public SpreadsheetWorkbook(params string[][][] sheets)
	{
		this.sheets = sheets;
	}

	public int GetRowCount(int sheet)
	{
		return sheets[sheet].Length;
	}

	public string GetString(int sheet, int row, int column)
	{
		var cells = sheets[sheet][row];
		return (cells == null || column >= cells.Length || cells[column] == null) ? string.Empty : cells[column];
	}

	public int GetInteger(int sheet, int row, int column)
	{
		int value;
		int.TryParse(GetString(sheet, row, column), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public float GetFloat(int sheet, int row, int column)
	{
		float value;
		float.TryParse(GetString(sheet, row, column), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}
}
