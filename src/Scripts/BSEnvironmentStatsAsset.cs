/*
 * Stores a balcony environment's tuning values as a Unity asset. At its centre is a grid of
 * BalconyStats kept in one flat row-major array, with _columns as the row width. NumColumns and
 * NumRows reshape that array in place and keep each existing cell at its row and column. Get, Set
 * and GetStatsFor address cells by row and column. Designers can fill only some cells, and
 * InterpolateData derives the hit box size and time windows of the empty ones, working down each
 * column first and then along each row. GetStatsFor runs that pass when a lookup lands on an empty
 * cell.
 */
using UnityEngine;
using System;

public class BSEnvironmentStatsAsset : ScriptableObject
{
    /// <summary>
    /// One grid cell. It counts as empty while its hit box size is zero. Interpolation writes only
    /// the hit box size and the two time windows, so the other fields keep whatever was set by
    /// hand.
    /// </summary>
    [System.Serializable]
    public class BalconyStats
    {   
        public float m_MinTimeWindow = 0.0f;
        public float m_MaxTimeWindow = 0.0f;
        public int m_PointBonus = 0;
        public Vector2 m_HitBoxSize = Vector2.zero;
        public Vector3 m_AimOffset = Vector2.zero;
        public int m_DrapeWeight = 1; // probablility weight amongst columns to have a large laundry drape

        /// <summary>
        /// Only the hit box size decides emptiness, so a cell with time windows but a zero hit box
        /// is still treated as a gap to fill.
        /// </summary>
        public bool isEmpty() {
            return m_HitBoxSize == Vector2.zero;
        }

        /// <summary>
        /// Copies only the hit box size and the time windows; this cell's point bonus, aim offset
        /// and drape weight stay as they were.
        /// </summary>
        public void Copy(BalconyStats other) {
            m_HitBoxSize = other.m_HitBoxSize;
            m_MinTimeWindow = other.m_MinTimeWindow;
            m_MaxTimeWindow = other.m_MaxTimeWindow;
        }
    }

    /// <summary>
    /// Linear adds a fixed difference from cell to cell, while Proportionate multiplies by a fixed
    /// ratio, so its values change geometrically.
    /// </summary>
    public enum IntepolationType {
        Linear,
        Proportionate
    }

    // Maximum Bend start with default balconies
    public float m_MaxBend = 0.0f;
    public float m_HitboxDisplacement = 0.0f;

    public IntepolationType m_Intepolation = IntepolationType.Linear;

    public float[] m_SpecialSpawnDelay = new float[] { 1.0f, 1.0f, 1.0f };
    public int[] m_SpecialSpawnMax = new int[] { 3, 3, 3 };
    public float[] m_SpecialSpawnChance = new float[] { 1.0f, 1.0f, 1.0f };

    public int m_BronzePointThreshold = 1000;
    public int m_SilverPointThreshold  = 3000;
    public int m_GoldPointThreshold  = 5000;

    public float m_DrapeSpawnDelay = 2.0f;
    public float m_DrapeSpawnLifetime = 5.0f;

    public int m_MaxDrapes = 2;
    
    // With Overpower, spikes and etc should accelerate throw the speed of the ball
    public float m_Overpower = 1.3f;
    public float m_Underpower = 0.8f;

    public float m_OvertimeMargin = 0.5f;
    public float m_UndertimeMargin = 0.2f;

    public float m_BendArc = 6.0f; // (Degree)

    public Vector3 m_AimOffset = Vector3.zero;

    /// <summary>
    /// Cell (row, col) sits at index row * _columns + col. The length must stay a multiple of
    /// _columns for NumRows to be right.
    /// </summary>
    public BalconyStats[] m_BalconyConfig = new BalconyStats[] { new BalconyStats() };

    [SerializeField]
    private int _columns = 1;

    /// <summary>
    /// Throws away every cell and leaves a single empty 1 x 1 grid.
    /// </summary>
    public void Panic()
    {
        m_BalconyConfig = new BalconyStats[] { new BalconyStats() };
        _columns = 1;
    }

    public int NumColumns
    {
        get { return _columns; }
        set
        {
            int cols = NumColumns;
            int rows = NumRows;
            // When shrinking, each destination index row * value + col is never above its source
            // row * cols + col, so copying forwards never overwrites a cell that is still to be
            // read; the tail is cut off afterwards. Example: going from 2 x 3 to 2 x 2 moves index
            // 3 to 2 and index 4 to 3, leaving a length of 4.
            if (value < cols)
            {
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < value; col++)
                    {
                        m_BalconyConfig[row * value + col] = m_BalconyConfig[row * cols + col];
                    }
                }
                Array.Resize<BalconyStats>(ref m_BalconyConfig, rows * value);               
            }
            else if (value > cols)
            {
                // When growing, the array is extended first and then filled from the last index
                // down, because destinations sit at or above their sources. Example: going from 2
                // x 2 to 2 x 3 moves index 3 to 4 and index 2 to 3, puts new empty cells at 2 and
                // 5, and leaves 0 and 1 in place.
                Array.Resize<BalconyStats>(ref m_BalconyConfig, rows * value);
                for (int row = rows - 1; row >= 0; row--)
                {
                    for (int col = value - 1; col >= 0; col--)
                    {
                        if (col < cols)
                        {
                            m_BalconyConfig[row * value + col] =  m_BalconyConfig[row * cols + col];
                        }
                        else
                        {
                            m_BalconyConfig[row * value + col] = new BalconyStats();
                        }
                    }
                }
            }
            _columns = value;
        }
    }

    public int NumRows
    {
        get { return m_BalconyConfig.Length / _columns; }
        set
        {
            int rows = NumRows;
            int cols = NumColumns;
            // Resize keeps the leading cells, so removing rows drops the highest-numbered rows.
            // Added rows become fresh empty cells; for example, 3 columns going from 2 to 4 rows
            // fills indices 6 to 11.
            Array.Resize<BalconyStats>(ref m_BalconyConfig, cols * value);
            if (value > rows)
            {
                for (int i = rows * cols; i < cols * value; i++)
                {
                    m_BalconyConfig[i] = new BalconyStats();
                }
            }
        }
    }

    /// <summary>
    /// Only the flat index is checked, by the array itself, so a column past the width reads a cell
    /// in the next row. The returned object is the stored one, so changes made through it change
    /// the grid.
    /// </summary>
    public BalconyStats Get(int row, int col)
    {        
        return m_BalconyConfig[row * NumColumns + col];
    }

    public void Set(int row, int col, BalconyStats stats)
    {        
        m_BalconyConfig[row * NumColumns + col] = stats;
    }

    /// <summary>
    /// Turns any floor and column into a valid cell. Negative values are mirrored to their absolute
    /// value, and values past the end are clamped to the last row or column, so in a 4-row grid
    /// floor -2 reads row 2 and floor 9 reads row 3. Null comes back when the grid has no rows.
    /// </summary>
    public BalconyStats GetStatsFor(int floor, int column)
    {
        if (floor < 0)
        {
            floor = -floor;
        }

        if (floor >= NumRows)
        {
            floor = NumRows - 1;
        }

        if (floor < 0)
        {
            return null;
        }

        if (column < 0)
        {
            column = -column;
        }

        if (column >= NumColumns)
        {
            column = NumColumns - 1;
        }

        if (column < 0)
        {
            return null;
        }

        BalconyStats result = Get(floor, column);
        // An empty cell makes the whole grid be interpolated in place before the cell is read
        // again, so one lookup can fill many cells for later lookups. If nothing in the grid is
        // filled, the cell is returned still empty.
        if (result.isEmpty()) {
            InterpolateData();
        }
        result = Get(floor, column);
        
        // r2c0 r2c1
        // r1c0 r1c1
        // r0c0 r0c1

        return result;
    }

    /// <summary>
    /// Fills the cells strictly between two endpoints and leaves both endpoints untouched. Each
    /// axis step is reduced to -1, 0 or 1, and steps is the larger distance. Each inner cell is
    /// written from the one just before it on the line.
    /// </summary>
    public void Intepolate(int row1, int col1, int row2, int col2)
    {
        int deltaRow = row2 - row1;
        int deltaCol = col2 - col1;
        int steps = Math.Max(Math.Abs(deltaRow), Math.Abs(deltaCol));
        if (deltaRow != 0)
        {
            deltaRow /= Math.Abs(deltaRow);
        }
        if (deltaCol != 0)
        {
            deltaCol /= Math.Abs(deltaCol);
        }

        BalconyStats FirstStats = Get(row1, col1);
        BalconyStats LastStats = Get(row2, col2);

        Vector2 FirstSize;
        float FirstMinTime;
        float FirstMaxTime;
        
        // Works out the change per step. Linear uses the difference divided by steps, and
        // Proportionate uses the steps-th root of the ratio. Example: a min time going from 1.0 to
        // 2.0 over 4 steps gives 1.25, 1.5 and 1.75 linearly; a hit box width going from 1 to 8
        // over 3 steps gives a ratio of 2 and widths of 2 and 4 proportionately.
        switch (m_Intepolation)
        {
            case IntepolationType.Proportionate:
                FirstSize.x = Mathf.Pow(LastStats.m_HitBoxSize.x / FirstStats.m_HitBoxSize.x, 1.0f / steps);
                FirstSize.y = Mathf.Pow(LastStats.m_HitBoxSize.y / FirstStats.m_HitBoxSize.y, 1.0f / steps);
                FirstMinTime = Mathf.Pow(LastStats.m_MinTimeWindow / FirstStats.m_MinTimeWindow, 1.0f / steps);
                FirstMaxTime = Mathf.Pow(LastStats.m_MaxTimeWindow / FirstStats.m_MaxTimeWindow, 1.0f / steps);
                break;
            case IntepolationType.Linear:
            default:
                FirstSize = (LastStats.m_HitBoxSize - FirstStats.m_HitBoxSize) / steps;
                FirstMinTime = (LastStats.m_MinTimeWindow - FirstStats.m_MinTimeWindow) / steps;
                FirstMaxTime = (LastStats.m_MaxTimeWindow - FirstStats.m_MaxTimeWindow) / steps;
                break;
        }

        int row = row1 + deltaRow;
        int col = col1 + deltaCol;
        for (int i = 1; i < steps; i++)
        {
            BalconyStats CurrentStats = Get(row, col);
            BalconyStats LastCurrentStats = Get(row - deltaRow, col - deltaCol);

            switch (m_Intepolation)
            {
                case IntepolationType.Proportionate:
                    CurrentStats.m_HitBoxSize.x = LastCurrentStats.m_HitBoxSize.x * FirstSize.x;
                    CurrentStats.m_HitBoxSize.y = LastCurrentStats.m_HitBoxSize.y * FirstSize.y;
                    CurrentStats.m_MinTimeWindow = LastCurrentStats.m_MinTimeWindow * FirstMinTime;
                    CurrentStats.m_MaxTimeWindow = LastCurrentStats.m_MaxTimeWindow * FirstMaxTime;

                    break;
                case IntepolationType.Linear:
                default:
                    CurrentStats.m_HitBoxSize = LastCurrentStats.m_HitBoxSize + FirstSize;
                    CurrentStats.m_MinTimeWindow = LastCurrentStats.m_MinTimeWindow + FirstMinTime;
                    CurrentStats.m_MaxTimeWindow = LastCurrentStats.m_MaxTimeWindow + FirstMaxTime;
                    break;
            }

            row += deltaRow;
            col += deltaCol;
        }
    }

    /// <summary>
    /// Extrapolates from (row1, col1) in the direction (delta1, delta2) until it leaves the grid.
    /// It uses the change between that cell and the one behind it, at (row1 - delta1, col1 -
    /// delta2). Every cell on the way is overwritten, whether filled or not.
    /// </summary>
    public void IntepolateToInfinity(int row1, int col1, int delta1, int delta2)
    {
        BalconyStats FirstStats = Get(row1, col1);
        BalconyStats LastStats = Get(row1 - delta1, col1 - delta2);
        Vector2 IncSize;
        float IncMinTime, IncMaxTime;
        // Example: rows 2 and 1 hold min times 1.5 and 1.0, and the walk goes down from row 1
        // (delta1 is -1). The Linear step is 1.0 - 1.5 = -0.5, so row 0 gets 0.5; the
        // Proportionate ratio is 1.0 / 1.5, which gives about 0.667.
        switch (m_Intepolation)
        {
            case IntepolationType.Proportionate:
                IncSize.x = FirstStats.m_HitBoxSize.x / LastStats.m_HitBoxSize.x;
                IncSize.y = FirstStats.m_HitBoxSize.y / LastStats.m_HitBoxSize.y;
                IncMinTime = FirstStats.m_MinTimeWindow / LastStats.m_MinTimeWindow;
                IncMaxTime = FirstStats.m_MaxTimeWindow / LastStats.m_MaxTimeWindow;
                break;
            case IntepolationType.Linear:
            default:
                IncSize = FirstStats.m_HitBoxSize - LastStats.m_HitBoxSize;
                IncMinTime = FirstStats.m_MinTimeWindow - LastStats.m_MinTimeWindow;
                IncMaxTime = FirstStats.m_MaxTimeWindow - LastStats.m_MaxTimeWindow;
                break;
        }

        for (int row = row1 + delta1, col = col1 + delta2;
                 (row >= 0) && (row < NumRows) && (col >= 0) && (col < NumColumns);
                 row += delta1, col += delta2)
        {
            BalconyStats NextStats = Get(row, col);
            BalconyStats LastNextStats = Get(row - delta1, col - delta2);            
            switch (m_Intepolation)
            {
                case IntepolationType.Proportionate:
                    NextStats.m_HitBoxSize.x = LastNextStats.m_HitBoxSize.x * IncSize.x;
                    NextStats.m_HitBoxSize.y = LastNextStats.m_HitBoxSize.y * IncSize.y;
                    NextStats.m_MinTimeWindow = LastNextStats.m_MinTimeWindow * IncMinTime;
                    NextStats.m_MaxTimeWindow = LastNextStats.m_MaxTimeWindow * IncMaxTime;
                    break;
                case IntepolationType.Linear:
                default:
                    NextStats.m_HitBoxSize = LastNextStats.m_HitBoxSize + IncSize;
                    NextStats.m_MinTimeWindow = LastNextStats.m_MinTimeWindow + IncMinTime;
                    NextStats.m_MaxTimeWindow = LastNextStats.m_MaxTimeWindow + IncMaxTime;
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces every cell with a new empty one, which drops all per-cell settings.
    /// </summary>
    public void ClearData()
    {
        for (int col = 0; col < NumColumns; col++)
        {
            for (int row = 0; row < NumRows; row++)
            {
                Set(row, col, new BalconyStats());
            }
        }
    }

    /// <summary>
    /// Keeps a cell only when its column and its row are both first or last. In a 3 x 3 grid that
    /// leaves the four corners, which InterpolateData can rebuild the rest from.
    /// </summary>
    public void ClearInnerData()
    {
        for (int col = 0; col < NumColumns; col++)
        {
            bool IsFirstColOrLast = col == 0 || col == NumColumns - 1;
            for (int row = 0; row < NumRows; row++)
            {
                bool IsFirstRowOrLast = row == 0 || row == NumRows - 1;
                if (!IsFirstColOrLast || !IsFirstRowOrLast)
                {
                    Set(row, col, new BalconyStats());
                }
            }
        }
    }

    /// <summary>
    /// Fills empty cells in six passes, and their order matters. Gaps, outward runs and lone values
    /// are handled down each column first, then the same three along each row, so a column with no
    /// data at all is filled from its row neighbours. Example: in a 3 x 3 grid with only the
    /// corners set, the column pass fills row 1 of columns 0 and 2, and the row pass then fills
    /// column 1.
    /// </summary>
    public void InterpolateData()
    {
        for (int col = 0; col < NumColumns; col++)
        {
            for (int row = 0; row < NumRows - 1; row++)
            {
                // A filled cell followed by an empty one opens a gap. The scan skips ahead to the
                // next filled cell and interpolates between the two, then resumes after that far
                // end. A gap that runs to the last row is left for the later passes.
                if (!Get(row, col).isEmpty() && Get(row + 1, col).isEmpty())
                {
                    int k = row;
                    row += 2;
                    int OtherEnd = -1;
                    for( ; row < NumRows; row++)
                    {
                        if (!Get(row, col).isEmpty())
                        {
                            OtherEnd = row;
                            break;
                        }
                    }

                    if (OtherEnd >= 0)
                    {
                        Intepolate(k, col, OtherEnd, col);
                    }
                }
            }
        }

        for (int col = 0; col < NumColumns; col++)
        {
            // Starts at row 1 and stops before the last row because each check needs a neighbour
            // on both sides. A filled pair that sits next to an empty cell is extended out to the
            // end of the column.
            for (int row = 1; row < NumRows - 1; row++)
            {
                if (Get(row - 1, col).isEmpty() && !Get(row, col).isEmpty() && !Get(row + 1, col).isEmpty())
                {
                    IntepolateToInfinity(row, col, -1, 0);
                }
                if (!Get(row - 1, col).isEmpty() && !Get(row, col).isEmpty() && Get(row + 1, col).isEmpty())
                {
                    IntepolateToInfinity(row, col, 1, 0);
                }
            }
        }

        for (int col = 0; col < NumColumns; col++)
        {
            int NonEmptyCount = 0;
            BalconyStats NotEmptyStat = null;
            for (int row = 0; row < NumRows; row++)
            {
                if (!Get(row, col).isEmpty())
                {
                    NonEmptyCount++;
                    NotEmptyStat = Get(row, col);
                }
            }

            // A column with exactly one filled cell has that cell's hit box and time windows
            // copied into all of its empty cells. Columns with no filled cell are left for the row
            // passes.
            if (NonEmptyCount == 1)
            {
                for (int row = 0; row < NumRows;row++)
                {
                    if (Get(row, col).isEmpty())
                    {
                        Get(row, col).Copy(NotEmptyStat);
                    }
                }
            }
        }

        // The row passes repeat the column passes' rules along each row.
        for (int row = 0; row < NumRows; row++)
        {
            for (int col = 0; col < NumColumns - 1; col++)
            {
                if (!Get(row, col).isEmpty() && Get(row, col + 1).isEmpty())
                {
                    int k = col;
                    col += 2;
                    int OtherEnd = -1;
                    for( ; col < NumColumns; col++)
                    {
                        if (!Get(row, col).isEmpty())
                        {
                            OtherEnd = col;
                            break;
                        }
                    }

                    if (OtherEnd >= 0)
                    {
                        Intepolate(row, k, row, OtherEnd);
                    }
                }
            }
        }

        for (int row = 0; row < NumRows; row++)
        {
            for (int col = 1; col < NumColumns - 1; col++)
            {
                if (Get(row, col - 1).isEmpty() && !Get(row, col).isEmpty() && !Get(row, col + 1).isEmpty())
                {
                    IntepolateToInfinity(row, col, 0, -1);
                }
                if (!Get(row, col - 1).isEmpty() && !Get(row, col).isEmpty() && Get(row, col + 1).isEmpty())
                {
                    IntepolateToInfinity(row, col, 0, 1);
                }
            }
        }

        for (int row = 0; row < NumRows; row++)
        {
            int NonEmptyCount = 0;
            BalconyStats NotEmptyStat = null;
            for (int col = 0; col < NumColumns; col++)
            {
                if (!Get(row, col).isEmpty())
                {
                    NonEmptyCount++;
                    NotEmptyStat = Get(row, col);
                }
            }

            if (NonEmptyCount == 1)
            {
                for (int col = 0; col < NumColumns;col++)
                {
                    if (Get(row, col).isEmpty())
                    {
                        Get(row, col).Copy(NotEmptyStat);
                    }
                }
            }
        }
    }
}
