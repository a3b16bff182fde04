/*
 * Turns scattered sample points or a 2D value grid into a colour-mapped heat-map texture. Each
 * GenTexture call stores its input and settles a value range, scanning the data when the caller's
 * max is below its min. It then fills the shared 200 by 200 value table through one interpolator,
 * maps each value to one of 100 colours from a ColorTable and writes the colours to the texture.
 * The grid path uses bilinear interpolation, the point path uses inverse distance weighting, and
 * GenTextureParabola adds parabolic bumps and dips around an expected value. Every call overwrites
 * and returns the same Texture2D and value table, so earlier results change under the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SliceData 
{
    /// <summary>
    /// Lookup of 100 colours, built by linearly blending between a few colour stops placed at
    /// indices 0 to 99.
    /// </summary>
    public class ColorTable 
    {
        public const int NUM_OF_COLORS = 100;

        private Color[] table;

        public ColorTable()
        {
            // Default stops: blue up to 20, fading to green at 40, yellow at 60, and red from 80
            // onward.
            Init(0, Color.blue,
                20, Color.blue,
                40, Color.green,
                60, Color.yellow,
                80, Color.red,
                 99, Color.red);
        }

        public ColorTable(params object[] value_and_color)
        {
            Init(value_and_color);
        }

        /// <summary>
        /// Wraps the index modulo 100, so 100 gives the same colour as 0. A negative index stays
        /// negative under C# % and falls outside the array.
        /// </summary>
        public Color GetColor(int i)
        {
            return table[i % NUM_OF_COLORS];
        }
       
        /// <summary>
        /// Expects alternating int and Color arguments, at least one pair, and takes each int
        /// modulo 100 as a stop index. Entries before the first stop and after the last copy those
        /// stops' colours, and each entry between two stops blends them by its distance from each.
        /// </summary>
        public void Init(params object[] value_and_color)
        {
            List<int> list = new List<int>();
            table = new Color[NUM_OF_COLORS];
            int n = value_and_color.Length;
            int i = 0;
            while (i < n)
            {
                // Unboxing needs a boxed int exactly; a boxed float or long here throws
                // InvalidCastException.
                int j = (int)value_and_color[i] % NUM_OF_COLORS;
                Color color = (Color)value_and_color[i + 1];
                table[j] = color;
                i += 2;
                list.Add(j);
            }

            list.Sort();
            i = 0;
            for (int count = 0; count < NUM_OF_COLORS; count++)
            {
                // i points at the next stop at or after count and moves on once count passes it.
                // Stop entries are rewritten with their own colour, so later reads of them still
                // see the stop colour.
                if (count <= list[0])
                    table[count] = table[list[0]];
                else if (count >= list[list.Count - 1])
                    table[count] = table[list[list.Count - 1]];
                else
                {
                    if (count > list[i])
                        i++;
                    Color c1 = table[list[i - 1]];
                    Color c2 = table[list[i]];
                    // With the default stops, count 30 lies between 20 (blue) and 40 (green). The
                    // weight is (30-20)/(40-20) = 0.5, giving r 0, g 0.5, b 0.5, a 1.
                    float dis_weight = (count - list[i - 1]) * 1.0f / (list[i] - list[i - 1]);
                    table[count].r = c1.r + (c2.r - c1.r) * dis_weight;
                    table[count].g = c1.g + (c2.g - c1.g) * dis_weight;
                    table[count].b = c1.b + (c2.b - c1.b) * dis_weight;
                    table[count].a = c1.a + (c2.a - c1.a) * dis_weight;
                }
            }
        }
    }

    /// <summary>
    /// One sample: a position in the same units as space_w and space_h, plus its measured value.
    /// </summary>
    public class PointData
    {
        public float x, y;
        public float value;
    }

    public enum DataType
    {
        PointWise, Grid
    }

    /// <summary>
    /// Bundles what a slice needs: a target texture, grid or point data, an interpolation choice
    /// and a colour table.
    /// </summary>
    public class Config
    {
        public Texture2D tex;
        public DataType data_type;

        public float[,] data_grid;
        public List<PointData> data_points;

        public InterpolatorType interpolator_type;
        public ColorTable color_table;
    }

    /// <summary>
    /// The ref overload fills a table indexed [width pixel, height pixel]; the int overload gives a
    /// single value.
    /// </summary>
    public abstract class Interpolator
    {
        public abstract float Calculate(int i, int j);
        public abstract void Calculate(ref float[,] value_table);
    }

    /// <summary>
    /// Starts every pixel at expected_value. Around each sample it adds a paraboloid that equals
    /// the sample's deviation at the centre and falls to zero at radius r, and overlapping samples
    /// sum.
    /// </summary>
    public class ParabolaInterpolator : Interpolator
    {
        private List<PointData> data;
        private int TEX_WIDTH, TEX_HEIGHT;
        private float space_w, space_h;
        private float R;
        private float expected_value;
        private float max_v;
        public ParabolaInterpolator(List<PointData> data, int TEX_WIDTH, int TEX_HEIGHT, float space_w, float space_h, float exp_v, float max_v)
        {
            this.data = data;
            this.TEX_WIDTH = TEX_WIDTH;
            this.TEX_HEIGHT = TEX_HEIGHT;
            this.space_w = space_w;
            this.space_h = space_h;
            this.max_v = max_v;
            this.expected_value = exp_v;
            // R sets the bump width: a sample at max_v gets a radius of one fifth of the shorter
            // space side. Example: space 10 by 10, exp_v 0 and max_v 50 give min_sp 2 and R 0.08,
            // so a value of 50 has r = sqrt(50 × 0.08) = 2 and 12.5 has r = 1.
            float min_sp = Mathf.Min(space_h, space_w)/5.0f;
            R = min_sp * min_sp / (max_v - exp_v);
        }
        public override void Calculate(ref float[,] value_table)
        {
            for (int i=0; i<TEX_WIDTH; i++)
            {
                for (int j=0; j<TEX_HEIGHT; j++)
                {
                    value_table[i, j] = expected_value;
                }
            }
            for (int i=0; i<data.Count; i++)
            {
                PointData p = data[i];
                if (p.value > expected_value)
                {
                    // Radius at which p.value - d²/R drops back to expected_value.
                    float r = Mathf.Sqrt((p.value - expected_value) * R);
                    // Pixel half-extents of the disc: d_w along the height axis and d_h along the
                    // width axis. a and b are the sample's pixel column and row.
                    int d_w = (int)(r * TEX_HEIGHT / space_h);
                    int d_h = (int)(r * TEX_WIDTH / space_w);
                    int a = (int)(p.x*TEX_WIDTH/space_w);
                    int b = (int)(p.y*TEX_HEIGHT/space_h);
                    for (int num_w = a - d_h; num_w < a + d_h; num_w++)
                    {
                        for (int num_h = b - d_w; num_h < b + d_w; num_h++)
                        {
                            if (num_w >= 0 && num_w < TEX_WIDTH && num_h >= 0 && num_h < TEX_HEIGHT)
                            {
                                float _x = num_w * space_w / TEX_WIDTH;
                                float _y = num_h * space_h / TEX_HEIGHT;
                                // Skips bounding-box corners outside the circle, where the
                                // parabola would turn negative and subtract from the table.
                                if ((_x - p.x) * (_x - p.x) + (_y - p.y) * (_y - p.y) > r * r)
                                    continue;
                                float value = p.value - ((_x - p.x) * (_x - p.x) + (_y - p.y) * (_y - p.y)) / R - expected_value;
                                value_table[num_w, num_h] += value;
                            }
                        }
                    }
                }
                else if (p.value < expected_value)
                {
                    float r = Mathf.Sqrt((expected_value - p.value) * R);
                    int d_w = (int)(r * TEX_HEIGHT / space_h);
                    int d_h = (int)(r * TEX_WIDTH / space_w);
                    int a = (int)(p.x * TEX_WIDTH / space_w);
                    int b = (int)(p.y * TEX_HEIGHT / space_h);
                    for (int num_w = a - d_h; num_w < a + d_h; num_w++)
                    {
                        for (int num_h = b - d_w; num_h < b + d_w; num_h++)
                        {
                            if (num_w >= 0 && num_w < TEX_WIDTH && num_h >= 0 && num_h < TEX_HEIGHT)
                            {
                                float _x = num_w * space_w / TEX_WIDTH;
                                float _y = num_h * space_h / TEX_HEIGHT;
                                if ((_x - p.x) * (_x - p.x) + (_y - p.y) * (_y - p.y) > r * r)
                                    continue;
                                float value = p.value - expected_value + ((_x - p.x) * (_x - p.x) + 
                                    (_y - p.y) * (_y - p.y)) / R;
                                value_table[num_w, num_h] += value;
                            }
                        }
                    }
                }
            }
            // If the summed bumps push the peak above max_v, every cell is divided by
            // max_value/max_v so the peak lands on max_v. The baseline and the dips shrink by the
            // same factor.
            float max_value = value_table[0, 0];
            for (int i = 0; i < TEX_WIDTH; i++)
                for (int j = 0; j < TEX_HEIGHT; j++)
                    max_value = Mathf.Max(max_value, value_table[i, j]);
            if (max_value > max_v)
            {
                for (int i = 0; i < TEX_WIDTH; i++)
                    for (int j = 0; j < TEX_HEIGHT; j++)
                        value_table[i, j] = value_table[i, j] / (max_value / max_v);
            }
        }

        /// <summary>
        /// Each pixel depends on all samples summed together, so only the whole-table overload
        /// computes values; this one logs and returns -1.
        /// </summary>
        public override float Calculate(int i, int j)
        {
            Debug.Log("Parabola is not recommended for single point predict.");
            return -1;
        }
    }

    /// <summary>
    /// Inverse distance weighting with weights 1/d², where d² is the squared distance that Distance
    /// returns.
    /// </summary>
    public class IDWInterpolator : Interpolator
    {
        private List<PointData> data;
        private int TEX_WIDTH, TEX_HEIGHT;
        private float space_w, space_h;
        public IDWInterpolator(List<PointData> data, int TEX_WIDTH, int TEX_HEIGHT, float space_w, float space_h)
        {
            this.data = data;
            this.TEX_WIDTH = TEX_WIDTH;
            this.TEX_HEIGHT = TEX_HEIGHT;
            this.space_w = space_w;
            this.space_h = space_h;
        }

        public override void Calculate(ref float[,] value_table)
        {
            for (int i=0; i<TEX_WIDTH; i++)
            {
                for (int j=0; j<TEX_HEIGHT; j++)
                {
                    value_table[i, j] = Calculate(i, j);
                }
            }
        }

        public override float Calculate(int i, int j)
        {
            // Maps pixel indices to space coordinates: pixel i sits at i × space_w / TEX_WIDTH.
            return Calculate(i * 1.0f * space_w / TEX_WIDTH, j * 1.0f * space_h / TEX_HEIGHT);
        }

        /// <summary>
        /// Sums the weights first, then adds each value times its weight divided by that sum. A
        /// position exactly on a sample returns that sample's value. Example: values 10 and 20 at
        /// squared distances 1 and 4 weigh 1 and 0.25, so v = 1.25 and the result is (10 + 5) /
        /// 1.25 = 12. With no samples the result is 0.
        /// </summary>
        public float Calculate(float x, float y)
        {
            float v = 0f;
            for (int i=0; i<data.Count; i++)
            {
                float dis = Distance(x, y, data[i].x, data[i].y);
                if (dis == 0)
                    return data[i].value;
                dis = 1.0f / dis;
                v += dis;
            }
            float result_value = 0;
            for (int i = 0; i < data.Count; i++)
            {   
                result_value += 1 / Distance(x, y, data[i].x, data[i].y) / v * data[i].value;
            }
            return result_value;
        }

        /// <summary>
        /// Squared distance; no square root is taken.
        /// </summary>
        private float Distance(float x1, float y1, float x2, float y2)
        {
            return (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
        }
    }

    /// <summary>
    /// Upsamples a grid stored as data[row, column] (height by width) to texture size by blending
    /// the four surrounding grid values.
    /// </summary>
    public class BilinearInterpolator : Interpolator
    {
        private float[,] data;
        private float dist1, dist2;
        private int TEX_WIDTH, TEX_HEIGHT;
        private int DATA_WIDTH, DATA_HEIGHT;
        public BilinearInterpolator(float[,] data, int TEX_WIDTH, int TEX_HEIGHT, int DATA_WIDTH, int DATA_HEIGHT)
        {
            this.data = data;
            this.TEX_WIDTH = TEX_WIDTH;
            this.TEX_HEIGHT = TEX_HEIGHT;
            this.DATA_WIDTH = DATA_WIDTH;
            this.DATA_HEIGHT = DATA_HEIGHT;
            // Pixels per grid step along each axis, so the first and last pixels line up with the
            // first and last samples. Each data dimension must be at least 2 for these to be
            // finite.
            dist1 = (TEX_WIDTH-1) * 1.0f / (DATA_WIDTH - 1);
            dist2 = (TEX_HEIGHT-1) * 1.0f / (DATA_HEIGHT - 1);
        }
        public override void Calculate(ref float[,] value_table)
        {
            for (int i=0; i<TEX_WIDTH; i++)
            {
                for (int j=0; j<TEX_HEIGHT; j++)
                {
                    // The arguments are swapped on purpose: Calculate takes the height index first
                    // (m) and the width index second (n).
                    value_table[i, j] = Calculate(j, i);
                }
            }
        }

        public override float Calculate(int m, int n)
        {
            float x, y, _x, _y;
            float value11, value12, value21, value22;
            // Integer division picks the grid column at or left of pixel n. Example: a texture 200
            // wide and data 11 wide give dist1 19.9; n = 30 gives y1 = 300/199 = 1, so x = 19.9
            // and _x = 39.8.
            int y1 = (DATA_WIDTH-1) * n / (TEX_WIDTH-1);
            int y2 = y1 + 1;
            int x1 = (DATA_HEIGHT-1) * m / (TEX_HEIGHT-1);
            int x2 = x1 + 1;
            x = y1 * dist1;
            _x = y2 * dist1;
            y = x1 * dist2;
            _y = x2 * dist2;
            value11 = data[x1, y1];
            // A neighbour past the last row or column reads as 0. That happens only on the final
            // pixel, which sits on the last sample, so its weight (n - x) or (m - y) is zero up to
            // float rounding.
            value12 = y2 < DATA_WIDTH ? data[x1, y2] : 0;
            value21 = x2 < DATA_HEIGHT ? data[x2, y1] : 0;
            value22 = y2 < DATA_WIDTH && x2 < DATA_HEIGHT ? data[x2, y2] : 0;

            // Each corner is weighted by the area of the opposite sub-rectangle, divided by the
            // cell area dist1 × dist2. In the example, column y1 weighs (39.8-30)/19.9 ≈ 0.49 and
            // column y2 weighs (30-19.9)/19.9 ≈ 0.51.
            return value11 * (_x - n) * (_y - m) / dist1 / dist2 +
                          value12 * (n - x) * (_y - m) / dist1 / dist2 +
                          value21 * (_x - n) * (m - y) / dist1 / dist2 +
                          value22 * (n - x) * (m - y) / dist1 / dist2;
        }
    }

    public enum InterpolatorType
    {
        AutoDetected, Bilinear, IDW, Parabola
    }
    private ColorTable color_table;
    private DataType data_type;

    /// <summary>
    /// For point wise interpolation
    /// </summary>
    private List<PointData> data_points;
    private float space_w, space_h;

    /// <summary>
    /// For grid data interpolation
    /// </summary>
    private float[,] data_grid;
    private int data_grid_w, data_grid_h;

    /// <summary>
    /// Range used to turn values into colour indices; the last GenTexture call sets it.
    /// </summary>
    private float max_data, min_data;

    private Texture2D texture;

    /// <summary>
    /// Interpolator output, reused by every call, with the texture's 200 by 200 size.
    /// </summary>
    private float[,] tex_value_table;

    private InterpolatorType interpolator_type;
    /// <summary>
    /// Interpolator related
    /// </summary>
    private Interpolator interpolator;
    public SliceData()
    {
        color_table = new ColorTable();
        // The texture and the value table must share dimensions, because the interpolators loop
        // over texture.width and texture.height and write into the table.
        texture = new Texture2D(200, 200);
        tex_value_table = new float[200, 200];
        texture.filterMode = FilterMode.Bilinear;
        interpolator_type = InterpolatorType.AutoDetected;
        texture.Apply();
    }

    public SliceData(ColorTable c_t)
    {
        color_table = c_t;
        texture = new Texture2D(200, 200);
        tex_value_table = new float[200, 200];
        texture.filterMode = FilterMode.Bilinear;
        interpolator_type = InterpolatorType.AutoDetected;
        texture.Apply();
    }

    // the colour scale spans max_data - min_data; a flat range maps every value to the first colour
    private float DataRange()
    {
        return this.max_data > this.min_data ? this.max_data - this.min_data : 1f;
    }

    /// <summary>
    /// A max below the min makes the full overload scan the grid for the real range.
    /// </summary>
    public Texture2D GenTexture(float[,] data, int w, int h)
    {
        float max_data = float.MinValue;
        float min_data = float.MaxValue;
        return GenTexture(data, w, h, max_data, min_data);
    }

    public Texture2D GenTexture(float[,] data, int w, int h, float max_data, float min_data)
    {
        data_grid = data;
        data_grid_w = w;
        data_grid_h = h;

        int i, j;
        // A range the caller supplies (max >= min) is used as given; otherwise the data is
        // scanned. data is read as [row, column], so it must be at least h by w.
        if (max_data < min_data)
        {
            for (i = 0; i < w; i++)
                for (j = 0; j < h; j++)
                {
                    max_data = max_data > data[j, i] ? max_data : data[j, i];
                    min_data = min_data < data[j, i] ? min_data : data[j, i];
                }
        }
        this.max_data = max_data;
        this.min_data = min_data;
        data_type = DataType.Grid;
        int TEX_WIDTH = texture.width;
        int TEX_HEIGHT = texture.height;

        // The grid path uses bilinear interpolation regardless of interpolator_type.
        interpolator = new BilinearInterpolator(data_grid, TEX_WIDTH, TEX_HEIGHT, data_grid_w, data_grid_h);
        interpolator.Calculate(ref tex_value_table);

        for (i = 0; i < TEX_WIDTH; i++)
            for (j = 0; j < TEX_HEIGHT; j++)
            {
                float value = tex_value_table[i, j];
                // Clamping just inside the range keeps the colour index between 0 and 98. Example:
                // min 0, max 10 and value 5 give 5 × 99 / 10 = 49.5, truncated to 49, while a
                // value above 10 clamps to 9.999 and gives 98.
                if(value <= min_data)
                    value = min_data + 0.001f;
                if(value >= max_data)
                    value = max_data - 0.001f;

                Color color = color_table.GetColor((int)((value-min_data)*99/DataRange()));
                texture.SetPixel(i, j, color);
            }
        // Apply uploads the SetPixel changes; without it the GPU copy keeps the old pixels.
        texture.Apply();
        return texture;
    }

    public Texture2D GenTexture(List<PointData> data, float w, float h)
    {
        float max_data = float.MinValue;
        float min_data = float.MaxValue;
        return GenTexture(data, w, h, max_data, min_data);
    }

    /// <summary>
    /// Same range handling and colour mapping as the grid overload, with point samples placed in a
    /// w by h space.
    /// </summary>
    public Texture2D GenTexture(List<PointData> data, float w, float h, float max_data, float min_data)
    {
        this.data_points = data;
        this.space_w = w;
        this.space_h = h;
        if (max_data < min_data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                max_data = max_data > data[i].value ? max_data : data[i].value;
                min_data = min_data < data[i].value ? min_data : data[i].value;
            }
        }
        this.max_data = max_data;
        this.min_data = min_data;
        data_type = DataType.PointWise;
        int TEX_WIDTH = texture.width;
        int TEX_HEIGHT = texture.height;

        
        // The point path uses inverse distance weighting regardless of interpolator_type.
        interpolator = new IDWInterpolator(data, TEX_WIDTH, TEX_HEIGHT, w, h);
        interpolator.Calculate(ref tex_value_table);
        for (int i=0; i<TEX_WIDTH; i++)
            for (int j=0; j<TEX_HEIGHT; j++)
            {
                float value = tex_value_table[i, j];
                if (value <= min_data)
                    value = min_data + 0.001f;
                if (value >= max_data)
                    value = max_data - 0.001f;

                Color color = color_table.GetColor((int)((value - min_data) * 99 / DataRange()));
                texture.SetPixel(i, j, color);
            }
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// The default arguments let the range come from the samples.
    /// </summary>
    public Texture2D GenTextureParabola(List<PointData> data, float w, float h, float exp_v)
    {
        float max_data = float.MinValue;
        float min_data = float.MaxValue;
        return GenTextureParabola(data, w, h, exp_v, max_data, min_data);
    }

    public Texture2D GenTextureParabola(List<PointData> data, float w, float h, float exp_v, float max_data, float min_data)
    {
        this.data_points = data;
        this.space_w = w;
        this.space_h = h;
        if (max_data < min_data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                max_data = max_data > data[i].value ? max_data : data[i].value;
                min_data = min_data < data[i].value ? min_data : data[i].value;
            }
        }
        this.max_data = max_data;
        this.min_data = min_data;
        data_type = DataType.PointWise;
        int TEX_WIDTH = texture.width;
        int TEX_HEIGHT = texture.height;
        
        // The range maximum also caps the parabola peak, so bumps are scaled to fit the colour
        // scale. exp_v must be below it for R to be positive.
        interpolator = new ParabolaInterpolator(data, TEX_WIDTH, TEX_HEIGHT, space_w, space_h, exp_v, max_data);
        interpolator.Calculate(ref tex_value_table);
        for (int i = 0; i < TEX_WIDTH; i++)
            for (int j = 0; j < TEX_HEIGHT; j++)
            {
                float value = tex_value_table[i, j];
                if (value <= min_data)
                    value = min_data + 0.001f;
                if (value >= max_data)
                    value = max_data - 0.001f;

                Color color = color_table.GetColor((int)((value - min_data) * 99 / DataRange()));
                texture.SetPixel(i, j, color);
            }
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Only records the choice; each GenTexture overload picks its interpolator by which one is
    /// called.
    /// </summary>
    public void SetInterpolatorType(InterpolatorType type)
    {
        this.interpolator_type = type;
    }
}
