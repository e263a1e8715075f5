/*
 * Numeric helpers for signal processing in a Windows Forms program: searching and summarising
 * double arrays, a sample standard deviation, an iterative smoothing filter, polynomial and
 * transformed least-squares fits solved by Gaussian elimination, a rolling-mean baseline
 * correction, and a cubic interpolation up to 2048 points. Polynomial fitting runs Polyfit →
 * Get_Array (builds the normal-equation matrix) → Cal_Guass (elimination) → Get_Value (back
 * substitution). MultiLine builds the same kind of matrix with SumArr and solves it with
 * ComputGauss. Several loops call Application.DoEvents so the UI keeps handling messages during
 * long runs, which also lets event handlers run in the middle of these methods. find_max and
 * find_min share the static maxAndMin array as a side output.
 */
using System;
using System.Windows.Forms;

namespace Gallavio
{
    class Algorithm
    {
        /// <summary>
        /// Side output: find_max stores the largest value in slot 0 and find_min the smallest in
        /// slot 1. Each slot keeps its last written value, and an empty input leaves it unchanged.
        /// Because the array is static, every caller shares it.
        /// </summary>
        static double[] maxAndMin = new double[2];

        /// <summary>
        /// 二分搜索算法，查找指定值
        /// </summary>
        /// <param name="p_array">传入的数组</param>
        /// <param name="value_num">数组大小</param>
        /// <param name="value">查找的数值</param>
        /// <returns>查找值的下标</returns>
        public static int bin_find(double[] p_array, int value_num, double value)
        {
            // Binary search over the first value_num elements, which must be sorted ascending; it
            // returns the index of an exact match or -1. With duplicates, it returns whichever
            // matching index the halving reaches first. Example: {1,3,5,7} with value 5 gives low
            // 0, high 3, mid 1 (3 < 5), so low becomes 2; then mid 2 matches and 2 is returned.
            int low = 0, high = value_num - 1, mid;
            while (low <= high)
            {
                Application.DoEvents();
                mid = (high - low) / 2 + low;//low + (high - low) / 2;  (h+l)/2为了避免溢出，可用此表达
                if (p_array[mid] == value)
                {
                    return mid;
                }
                else if (p_array[mid] > value)
                {
                    high = mid - 1;
                }
                else
                {
                    low = mid + 1;
                }
            }
            // Reached when low passes high, meaning no element equals value exactly; no nearest
            // index is reported.
            return -1;

        }
        /// <summary>
        /// 取距离目标值最近的数值
        /// </summary>
        /// <param name="arrays">数组名</param>
        /// <param name="targets">目标值</param>
        /// <param name="number">输出最接近的数值</param>
        public static void FindNearNum(double[] arrays, double targets, ref double number)
        {
            // The search starts from the distance to the first element. On the first iteration
            // that element takes the equal branch, so number is always set for a non-empty array.
            // An empty array throws on arrays[0].
            double near = 0, temp = 0;
            near = Math.Abs(targets - arrays[0]);
            foreach (var item in arrays)
            {
                Application.DoEvents();
                temp = Math.Abs(targets - item);
                if (temp < near)
                {
                    near = temp;
                    number = item;
                }
                else if (temp == near)
                {
                    // Ties overwrite, so among equally close values the last one in the array
                    // wins; for example, targets 5 in {4,6} gives 6.
                    number = item;
                }

            }
        }

        /// <summary>
        /// 数组求和
        /// </summary>
        /// <param name="array">数据数组</param>
        /// <returns>数组总和</returns>
        public static double Pro_ArraySum(double[] array)
        {
            // An empty array gives 0.
            double sum = 0;
            if (array.Length != 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    sum += array[i];
                }
            }
            return sum;
        }
        /// <summary>
        /// 数组求平均值
        /// </summary>
        /// <param name="array">传入数组</param>
        /// <returns>平均值</returns>
        public static double Pro_ArrayAverage(double[] array) //求数组平均值

        {
            // The mean is the sum divided by the count, and an empty array returns 0 instead of
            // dividing by zero. Example: {2,4,9} gives 15/3 = 5.
            double arrayAverage = 0; double summand = 0.0;
            if (array.Length != 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    summand = summand + array[i];
                }
                arrayAverage = summand / array.Length;
            }
            return arrayAverage;
        }
        /// <summary>
        /// 求解数组最大值
        /// </summary>
        /// <param name="array">传入数组</param>
        /// <returns>最大值</returns>
        public static int find_max(double[] array)                                          //找数组最大值
        {
            // Returns the index of the first occurrence of the maximum, because only a strictly
            // larger value moves index; an empty array returns -1. Example: {3,7,7} returns 1 and
            // sets maxAndMin[0] to 7.
            int index = -1;
            if (array.Length != 0)
            {
                double maxvalue; int i;
                maxvalue = array[0];                //首先假设第一个元素为最大值
                index = 0;
                for (i = 0; i < array.Length; i++)
                {
                    if (maxvalue < array[i])
                    {
                        index = i;
                        maxvalue = array[i];
                    }
                    Application.DoEvents();
                }
                maxAndMin[0] = maxvalue;
                return index;
            }
            else return index;
        }
        /// <summary>
        /// 求解数组最小值
        /// </summary>
        /// <param name="array">传入数组</param>
        /// <returns>最小值</returns>
        public static int find_min(double[] array)                                          //找数组最小值
        {
            // Returns the index of the first occurrence of the minimum, because only a strictly
            // smaller value moves index; an empty array returns -1. Example: {5,2,2} returns 1 and
            // sets maxAndMin[1] to 2.
            int index = -1;
            if (array.Length != 0)
            {
                double minvalue; int i;
                minvalue = array[0];                //首先假设第一个元素为最小值
                index = 0;
                for (i = 0; i < array.Length; i++)
                {
                    if (minvalue > array[i])
                    {
                        index = i;
                        minvalue = array[i];
                    }
                    Application.DoEvents();
                }
                maxAndMin[1] = minvalue;
                return index;
            }
            else return index;
        }
        /// <summary>
        /// 双样本标准偏差
        /// </summary>
        /// <param name="signaldata">数组</param>
        /// <param name="start">起始点</param>
        /// <param name="end">终了点</param>
        /// <returns>标准方差</returns>
        public static float std(float[] signaldata, int start, int end)
        {
            // Sample standard deviation (dividing by count minus one) of signaldata[start..end],
            // with both ends inclusive. The first pass sums the values for the mean, and the
            // second sums squared deviations from it. Example: 1,2,3 give mean 2 and squares 1+0+1
            // = 2, so 2/2 = 1 and the result is 1. Any exception, such as an index outside the
            // array, makes it return 0.
            try
            {
                int block_size = end - start + 1;                //数据段的点数
                float block_avg = 0;                                 //block数据中的平均值
                double block_sum_signal_diff_avg_pow = 0;        //block数据中的均方之和
                float block_sum_signal = 0;                      //block数据之和
                int n;
                for (n = start; n <= end; n++)
                {
                    block_sum_signal += signaldata[n];
                }
                block_avg = block_sum_signal / block_size;                //求解平均值
                int t = 0;
                for (int m = 0; m < block_size; m++)
                {
                    t = start + m;
                    block_sum_signal_diff_avg_pow += Math.Pow((signaldata[t] - block_avg), 2);   //求解block中数据与均值的差的平方和
                }
                // With start == end the divisor is zero, and floating-point 0/0 gives NaN rather
                // than an exception, so the catch does not turn that case into 0.
                return (float)Math.Sqrt(block_sum_signal_diff_avg_pow / (block_size - 1));      //求解标准方差
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 数组窗口平滑处理
        /// </summary>
        /// <param name="data">原始数组</param>
        /// <param name="lenght">数组长度</param>
        /// <returns>处理后数组</returns>
        public static double[] ArrayFilter(double[] data, int lenght)
        {
            // Smooths data[0..lenght-1] with repeated three-point moving averages and uses the
            // input's noise level to decide when to stop. First it forms the second difference
            // d[i+2] - 2d[i+1] + d[i] (for 1,4,9 that is 9-4-3 = 2) and takes its standard
            // deviation as std_diff. Up to 50 averaging passes then run until the accumulated
            // squared change exceeds lenght times std_diff squared. Any exception returns a zero
            // array of length Form1.CCD_DATA_PACK_SIZE.
            try
            {
                // lenght must not exceed data.Length and must be at least 4, because the tail
                // fix-up below reads filtered[datalength - 4].
                int datalength = lenght;
                double[] filtered = new double[datalength];
                float[] base_signal_after_baseline_data_1 = new float[datalength];
                float[] base_signal_after_baseline_data_2 = new float[datalength];
                float[] base_signal_after_baseline_data_3 = new float[datalength];
                float[] base_signal_after_baseline_data_temp = new float[datalength + 2];
                // data_1 is the input shifted left by one sample and data_2 by two; their tails
                // repeat the last sample so the difference stays defined at the end.
                for (int i = 0; i < datalength - 1; i++)              //基线信号数据的拷贝与偏移
                {
                    base_signal_after_baseline_data_1[i] = (float)data[i + 1];
                }
                base_signal_after_baseline_data_1[datalength - 1] = (float)data[datalength - 1];
                for (int i = 0; i < datalength - 2; i++)              //基线信号数据的拷贝与偏移
                {
                    base_signal_after_baseline_data_2[i] = (float)data[i + 2];
                }
                base_signal_after_baseline_data_2[datalength - 2] = base_signal_after_baseline_data_2[datalength - 1] = (float)data[datalength - 1];
                // Second difference (d[i+2]-d[i+1]) - (d[i+1]-d[i]). It is near zero on a smooth
                // curve, so its spread reflects point-to-point noise.
                for (int i = 0; i < datalength; i++)                  //差分运算
                {
                    base_signal_after_baseline_data_3[i] = (float)(base_signal_after_baseline_data_2[i] - base_signal_after_baseline_data_1[i] -
                        (base_signal_after_baseline_data_1[i] - data[i]));
                }
                float std_diff = std(base_signal_after_baseline_data_3, 0, datalength - 1); //计算差分之后的标准差
                // From here on, data_1 holds the current smoothed signal, starting from the raw
                // input.
                for (int i = 0; i < base_signal_after_baseline_data_1.Length; i++)    //信号数据的拷贝
                {
                    base_signal_after_baseline_data_1[i] = (float)data[i];
                }
                // dd is declared outside the pass loop, so it accumulates the squared changes of
                // all passes so far, not only the current one.
                float dd = 0;
                for (int j = 0; j < 50; j++)                                            //循环迭代50次
                {
                    // temp is the signal with one repeated sample at each end, so the average at k
                    // covers temp[k..k+2], centred on original sample k.
                    for (int i = 0; i < datalength; i++)                          //创建扩展数组的基线数据副本
                    {
                        base_signal_after_baseline_data_temp[i + 1] = base_signal_after_baseline_data_1[i];
                    }
                    base_signal_after_baseline_data_temp[0] = base_signal_after_baseline_data_1[0];
                    base_signal_after_baseline_data_temp[datalength + 1] = base_signal_after_baseline_data_1[datalength - 1];
                    for (int k = 0; k < datalength; k++)                            //统计方差
                    {
                        base_signal_after_baseline_data_2[k] = (base_signal_after_baseline_data_temp[k] +
                            base_signal_after_baseline_data_temp[k + 1] + base_signal_after_baseline_data_temp[k + 2]) / 3;
                        // Change of the centre sample temp[k+1] in this pass.
                        float m = base_signal_after_baseline_data_2[k] - base_signal_after_baseline_data_temp[k + 1];
                        dd += (float)Math.Pow(m, 2);
                    }
                    // Example: with lenght 100 and std_diff 2, the loop stops once dd exceeds 100
                    // × 4 = 400. When std_diff is 0, a positive dd gives infinity and stops at
                    // once. A dd of 0 gives NaN, which never compares greater, so the passes
                    // continue.
                    float chi = dd / (float)Math.Pow(std_diff, 2);  //计算统计值与差分求解的标准方差的比值
                    if (chi > datalength)   //与数组长度进行判断
                    {
                        // On break, data_2 already holds the pass that crossed the threshold, and
                        // that pass is the one returned.
                        break;
                    }
                    // Copy so the next pass averages this pass's output.
                    for (int i = 0; i < datalength; i++)              //基线数据副本
                    {
                        base_signal_after_baseline_data_1[i] = base_signal_after_baseline_data_2[i];
                    }
                }

                for (int i = 0; i < datalength; i++)
                {
                    filtered[i] = base_signal_after_baseline_data_2[i];
                }
                // The last three samples are replaced by the fourth-from-last value, which
                // flattens the tail.
                filtered[datalength - 3] = filtered[datalength - 4];
                filtered[datalength - 2] = filtered[datalength - 4];
                filtered[datalength - 1] = filtered[datalength - 4];
                return filtered;
            }
            catch
            {
                // The fallback length comes from Form1.CCD_DATA_PACK_SIZE, not from lenght, so it
                // can differ from the requested size.
                return new double[Form1.CCD_DATA_PACK_SIZE];
            }
        }


        /// <summary>
        /// 多项式逼近功能，最小二乘法。
        /// </summary>
        /// <param name="y">指定的Ｙ轴数据数组</param>
        /// <param name="x">指定的Ｘ轴数据数组</param>
        /// <param name="order">指定的多项式拟合的幂次数</param>
        /// <returns>系数数组</returns>
        public static double[] Polyfit(double[] y, double[] x, int order)
        {
            /*初略分析：
             * 最小二乘法多项式拟合公式存在问题：
             * 拟合次数=（方差数）-1；
             * 必须保证有效数据大于等于（拟合次数+1）；
             * 最好大于拟合次数的两倍左右，大大的好。
             */
            double[,] array = Get_Array(y, x, order);			//得出计算数组
            // Returns order+1 coefficients in ascending powers: result[0] is the constant and
            // result[k] multiplies x^k. Example: points (0,1),(1,3),(2,5) with order 1 give
            // 3a0+3a1=9 and 3a0+5a1=13, so a1 = 2 and a0 = 1, i.e. y = 1 + 2x.
            return Cal_Guass(array, order + 1);			//高斯计算结果
        }

        /// <summary>
        /// 线性逼近功能。
        /// </summary>
        /// <param name="y">Ｙ轴数据数组</param>
        /// <param name="x">Ｘ轴数据数组</param>
        /// <returns>系数数组</returns>
        public static double[] Linear(double[] y, double[] x)
        {
            // First-degree fit, returning {intercept, slope}.
            return Polyfit(y, x, 1);
        }

        /// <summary>
        /// 对数逼近功能。
        /// </summary>
        /// <param name="y">Ｙ轴数据数组</param>
        /// <param name="x">Ｘ轴数据数组</param>
        /// <returns>系数数组</returns>
        public static double[] LOGEST(double[] y, double[] x)
        {
            // Fits y = a + b·ln(x) by a straight-line fit against ln(x) and returns {a, b}. Any x
            // that is zero or negative throws before fitting.
            double[] logdata = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] == 0 || x[i] < 0)				//数据不能为0或负数。
                {
                    throw new Exception("正对非正数取对数！");
                }
                logdata[i] = Math.Log(x[i]);
            }
            return Linear(y, logdata);
        }

        /// <summary>
        /// 指数次逼近。
        /// </summary>
        /// <param name="y">Ｙ轴数据数组</param>
        /// <param name="x">Ｘ轴数据数组</param>
        /// <returns>系数数组</returns>
        public static double[] PowEST(double[] y, double[] x)
        {
            // Fits y = a·x^b with a line through (ln x, ln y), since ln y = ln a + b·ln x. Only
            // the intercept is exponentiated back to a; result[1] stays the exponent b. Inputs are
            // not checked here: Math.Log returns -Infinity for 0 and NaN for negatives, and these
            // carry into the result.
            double[] logx = new double[x.Length];
            double[] logy = new double[y.Length];

            for (int i = 0; i < x.Length; i++)			//进行对数运算
            {
                logx[i] = Math.Log(x[i]);			//求Ｘ轴数据的自然对数
                logy[i] = Math.Log(y[i]);			//求Ｙ轴数据的自然对数
            }

            double[] result = Linear(logy, logx);
            result[0] = Math.Exp(result[0]);

            return result;
        }

        /// <summary>
        /// 指数逼近功能。
        /// </summary>
        /// <param name="y">Ｙ轴数据数组</param>
        /// <param name="x">Ｘ轴数据数组</param>
        /// <returns>系数数组</returns>
        public static double[] IndexEST(double[] y, double[] x)
        {
            // Fits y = a·b^x. A line through (x, ln y) gives ln y = c0 + c1·x, and exponentiating
            // both coefficients yields a = e^c0 and b = e^c1. Example: data from y = 2·3^x returns
            // {2, 3}.
            double[] logy = new double[y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                logy[i] = Math.Log(y[i]);				//进行取对数运算
            }

            double[] result = Linear(logy, x);
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Math.Exp(result[i]);
            }

            return result;
        }

        /// <summary>
        /// 根据传进的数组，求解最小二乘法的计算数组。
        /// </summary>
        /// <param name="guass">传入的数组</param>
        /// <param name="count">传入的拟合系数</param>
        /// <returns>系数数组</returns>
        private static double[] Cal_Guass(double[,] guass, int count)
        {
            // Forward elimination with partial pivoting on a count × (count+1) augmented matrix,
            // changing guass in place. Afterwards everything below the diagonal is zero up to
            // rounding, and Get_Value solves by back substitution.
            for (int i = 0; i < count; i++)
            {
                int k = i;
                // Partial pivoting: the row with the largest absolute value in column i becomes the
                // pivot row, so a zero on the diagonal is swapped away when another row has a value.
                double max = guass[i, i];

                for (int j = i; j < count; j++)
                {
                    if (Math.Abs(guass[j, i]) > Math.Abs(max))
                    {
                        max = guass[j, i];
                        k = j;
                    }
                }

                if (k != i)
                {
                    // Columns left of i are already zero in both rows, so the swap starts at
                    // column i and runs through the right-hand side at column count.
                    for (int m = i; m <= count; m++)
                    {
                        double temp = guass[k, m];
                        guass[k, m] = guass[i, m];
                        guass[i, m] = temp;
                    }
                }

                for (int j = i + 1; j < count; j++)
                {
                    // factor is read before the inner loop because guass[j, i] itself is
                    // overwritten when m == i.
                    double factor = guass[j, i] / guass[i, i];

                    for (int m = i; m <= count; m++)
                    {
                        guass[j, m] = guass[j, m] - guass[i, m] * factor;
                    }
                }
            }

            return Get_Value(guass, count);
        }

        /// <summary>
        /// 根据输入数组，输出计算数组。
        /// </summary>
        /// <param name="guass">输入的数组</param>
        /// <param name="count">拟合次数</param>
        /// <returns>系数数组</returns>
        private static double[] Get_Value(double[,] guass, int count)
        {
            // Back substitution over the upper-triangular matrix left by Cal_Guass; column count
            // holds the right-hand side.
            double[] result = new double[count];
            double[,] guass_1 = new double[count, count];

            //将输出的数组分开来
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    guass_1[i, j] = guass[i, j];
                }
            }
            if (guass_1.Rank < guass.Rank)			//如果秩不相等，说明无解或者无穷解
            {
                return null;
            }
            if (guass_1.Rank < count - 1)			//如果秩小于矩阵的宽度，说明无限多解
            {
                return null;
            }

            result[count - 1] = guass[count - 1, count] / guass[count - 1, count - 1];
            for (int i = count - 2; i >= 0; i--)
            {
                double sum = 0;
                // The loop starts at j = i while result[i] is still 0, so the diagonal term adds
                // nothing and sum covers only the already solved unknowns to the right.
                for (int j = i; j < count; j++)
                {
                    sum += result[j] * guass[i, j];
                }
                result[i] = (guass[i, count] - sum) / guass[i, i];
            }

            return result;
        }

        /// <summary>
        /// 根据输入的一维数组输出输入数组
        /// </summary>
        /// <param name="y">纵坐标数组</param>
        /// <param name="x">横坐标数组</param>
        /// <param name="n">次数</param>
        /// <returns>输出矩阵</returns>
        private static double[,] Get_Array(double[] y, double[] x, int n)
        {
            // Normal equations for least squares: entry [i, j] is Σ x^(i+j), and the extra column
            // holds Σ y·x^i, giving an (n+1) × (n+2) augmented matrix. Example for n = 1: [[N, Σx,
            // Σy], [Σx, Σx², Σxy]]. Here N is the point count, because x^0 is 1 even for x = 0.
            double[,] array = new double[n + 1, n + 2];		//得出的数据是n+1阶方阵
            int length = y.Length;
            if (length != x.Length)
            {
                throw new Exception("两个输入数组长度不一！");
            }

            for (int i = 0; i <= n; i++)
            {
                for (int j = 0; j <= n; j++)
                {
                    array[i, j] = Cal_sum(x, i + j);
                }

                array[i, n + 1] = Cal_multi(y, x, i);
            }
            return array;
        }

        /// <summary>
        /// 计算传入的数组中的元素的次方和，将次方后的元素进行合并叠加，返回叠加后的数值
        /// </summary>
        /// <param name="input">输入的数组</param>
        /// <param name="order">计算的次数</param>
        /// <returns>数组元素的次方和</returns>
        private static double Cal_sum(double[] input, int order)
        {
            // Computes Σ input[i]^order; Math.Pow(0, 0) is 1, so order 0 returns the element
            // count.
            double sum = 0;
            int length = input.Length;
            for (int i = 0; i < length; i++)
            {
                sum += Math.Pow(input[i], order);
            }
            return sum;
        }

        /// <summary>
        /// 计算叠加相应次方的两个数组的相乘结果。
        /// </summary>
        /// <param name="y">用来计算的数组</param>
        /// <param name="x">用来计算的数组</param>
        /// <param name="order">自变量数值的次方</param>
        /// <returns> 返回两个数组元素的合并运算后的结果</returns>
        private static double Cal_multi(double[] y, double[] x, int order)
        {
            // Computes Σ x[i]^order · y[i] over x.Length, so y must be at least as long; Get_Array
            // ensures this by requiring equal lengths.
            double sum = 0;
            int length = x.Length;
            for (int i = 0; i < length; i++)
            {
                sum += Math.Pow(x[i], order) * y[i];
            }

            return sum;
        }

        /// <summary>
        /// 多线性逼近曲线拟合，并返回曲线拟合的2或3阶曲线的系数
        /// </summary>
        /// <param name="arrX">横坐标数组</param>
        /// <param name="arrY">纵坐标数组</param>
        /// <param name="length">数组元素的个数</param>
        /// <param name="dimension">需要计算的阶数</param>
        /// <returns>相应阶数的系数</returns>
        public static double[] MultiLine(double[] arrX, double[] arrY, int length, int dimension)
        {
            // Same normal-equation fit as Polyfit, but over only the first length elements and
            // solved by ComputGauss. It returns dimension+1 coefficients in ascending powers,
            // constant first. If elimination finds an all-zero column, the result is all zeros.
            int row = dimension + 1;
            double[,] guass = new double[row, row + 1];  //把曲线拟合转换为高斯方程形式
            for (int i = 0; i < row; i++)
            {
                Application.DoEvents();
                int j;
                for (j = 0; j < row; j++)
                {
                    guass[i, j] = SumArr(arrX, j + i, length);
                }
                // After the inner loop j equals row, so this writes the right-hand-side column Σ
                // x^i · y.
                guass[i, j] = SumArr(arrX, i, arrY, 1, length);
            }
            return ComputGauss(guass, row);  //高斯消元法求解
        }

        /// <summary>
        /// 计算相应次数的数组元素和，若该元素为0，则计算结果按照1结算。
        /// </summary>
        /// <param name="arr">需要计算的数组</param>
        /// <param name="n">阶数</param>
        /// <param name="length">数组元素的数量</param>
        /// <returns>计算得到的数组元素和</returns>
        private static double SumArr(double[] arr, int n, int length)
        {
            // The zero branch adds 1, the same value Math.Pow(0, 0) returns, so n = 0 yields
            // length for any data.
            double sum = 0;
            for (int i = 0; i < length; i++)
            {
                if (arr[i] == 0 && n == 0)
                    sum++;
                else
                    sum += Math.Pow(arr[i], n);
            }
            return sum;
        }

        /// <summary>
        /// 计算多个数组共同次数的元素和
        /// </summary>
        /// <param name="arr1">数组1</param>
        /// <param name="n1">数组1阶次数</param>
        /// <param name="arr2">数组2</param>
        /// <param name="n2">数组2阶次数</param>
        /// <param name="length">数组中元素的数量</param>
        /// <returns>计算得到的次数的元素和</returns>
        private static double SumArr(double[] arr1, int n1, double[] arr2, int n2, int length)
        {
            // Only the first length elements are used, so both arrays must hold at least that
            // many.
            double sum = 0;
            for (int i = 0; i < length; i++)
            {
                // Math.Pow(0, 0) is 1, so a zero to the power 0 counts as 1 times the other factor.
                sum += Math.Pow(arr1[i], n1) * Math.Pow(arr2[i], n2);
            }
            return sum;
        }

        /// <summary>
        /// 用于计算高斯方程的系数
        /// </summary>
        /// <param name="Guass">预先准备好的数组</param>
        /// <param name="n">阶次</param>
        /// <returns>高斯方程系数</returns>
        private static double[] ComputGauss(double[,] Guass, int n)
        {
            int i, j, k, r;
            double temp, max;
            // result starts as all zeros and is returned unchanged if elimination finds no usable
            // pivot.
            double[] result = new double[n];//用于保存结果
            for (i = 0; i < n; i++)
            {
                result[i] = 0;
            }
            //循环，用于将原数组变换为上三角矩阵
            for (j = 0; j < n; j++)
            {
                //循环，用于选择换行
                max = 0;
                r = j;
                // Picks the row at or below j with the largest |Guass[i, j]|, which keeps the
                // divisor in the elimination step as large as possible.
                for (i = j; i < n; i++)
                {
                    if (Math.Abs(Guass[i, j]) > max)
                    {
                        // max stores the absolute value, so the zero test below only catches an
                        // all-zero column.
                        max = Math.Abs(Guass[i, j]);//将绝对值最大的一行保存到变量max中去
                        r = i;//r为绝对值最大的行的行号
                    }
                }

                //换行，将绝对值最大的行放在最
                if (r != j)
                {
                    for (k = j; k < n + 1; k++)
                    {
                        temp = Guass[j, k];
                        Guass[j, k] = Guass[r, k];
                        Guass[r, k] = temp;
                    }
                }
                //系数没有改变，原数组肯定无解，退出循环
                if (0 == max)
                {
                    // Returns before back substitution, so the caller receives zeros.
                    return result;
                }
                for (i = j + 1; i < n; i++)
                {
                    //循环，使下一行所有元素在列号小于i的时候的都变为0
                    temp = Guass[i, j];
                    // temp holds the original Guass[i, j], because that entry is overwritten at k
                    // == j before later columns use it.
                    for (k = j; k < n + 1; k++)
                    {
                        Guass[i, k] = Guass[i, k] - Guass[j, k] * temp / Guass[j, j];
                    }
                }
            }
            //循环，回带，求出线性方程组的解
            for (i = n - 1; i >= 0; i--)
            {
                // Back substitution from the last row up: each unknown is the right-hand side
                // minus the known terms to its right, divided by the diagonal.
                temp = 0;
                for (j = i + 1; j < n; j++)
                {
                    temp += Guass[i, j] * result[j];
                }
                result[i] = (Guass[i, n] - temp) / Guass[i, i];
            }
            return result;
        }



        /// <summary>
        /// Estimates a slowly varying baseline and subtracts it from the signal. In each of 20
        /// passes, a sample is replaced by the mean of a window centred on it whenever the sample
        /// lies above that mean. This shaves peaks while troughs stay. The result is the input
        /// minus the baseline, with negatives set to 0. lenght must not exceed
        /// origin_signal_1.Length.
        /// </summary>
        public static double[] NewBaselineCorrectionInt2(double[] origin_signal_1, int lenght)
        {
            int datalength = lenght;
            int WindowWidth = 7;
            double[] baseline = new double[lenght];
            double[] padded = new double[lenght];
            for (int i = 0; i < baseline.Length; i++)
            {
                baseline[i] = origin_signal_1[i];
            }
            for (int i = 0; i < padded.Length; i++)
            {
                padded[i] = origin_signal_1[i];
            }
            for (int loop = 0; loop < 20; loop++)
            {
                // num is half the window minus its centre sample. For example, width 7 gives 3
                // extra samples on each side, so window j spans widened[j..j+6] with sample j at
                // its centre.
                int num = (WindowWidth - 1) / 2;
                double[] widened = null;
                for (int i = 0; i < num; i++)
                {
                    // Each padding step grows the previous padded array, so after the loop it is
                    // datalength + 2*num long; both edges repeat the last padded sample.
                    widened = new double[padded.Length + 2];
                    widened[0] = padded[0];
                    for (int t = 0; t < padded.Length; t++)
                    {
                        widened[1 + t] = padded[t];
                    }
                    widened[widened.Length - 1] = padded[padded.Length - 1];
                    padded = widened;

                }

                // All means come from widened before baseline changes in the loop below, so
                // clipping within a pass does not feed back into that pass's means.
                double[] localmean = new double[datalength];
                for (int j = 0; j < datalength; j++)
                {

                    double[] window = new double[WindowWidth];
                    for (int y = 0; y < window.Length; y++)
                    {
                        window[y] = widened[y + j];
                    }
                    double m = 0;
                    for (int i = 0; i < window.Length; i++)
                    {
                        m += window[i];
                    }
                    localmean[j] = m / window.Length;
                }

                double[] residual = new double[datalength];
                for (int n = 0; n < datalength; n++)
                {
                    // Only samples above the local mean are lowered; samples below it keep their
                    // value, so the baseline can only move down from the original signal.
                    residual[n] = baseline[n] - localmean[n];
                    if (residual[n] > 0)
                    {
                        baseline[n] = localmean[n];
                    }
                }
                // Widths over the 20 passes run 7, 11, 15, … 83, so later passes average over
                // wider spans and follow broader trends.
                WindowWidth = WindowWidth + 4;
                // The next pass pads the clipped signal itself, as baseline and padded
                // now share one array.
                padded = baseline;
            }

            double[] corrected = new double[datalength];
            for (int i = 0; i < datalength; i++)
            {
                // Subtracting the baseline leaves the parts of the peaks that were shaved off.
                corrected[i] = origin_signal_1[i] - baseline[i];
                if (corrected[i] < 0)
                {
                    corrected[i] = 0;
                }
            }
            return corrected;

        }

        /// <summary>
        /// 将原始数据进行插值处理，目前将点数设定为2048
        /// </summary>
        /// <param name="origin_signal">传入的原始数组</param>
        /// <returns>处理后的数组</returns>
        public static double[] Pro_Interpolation(double[] origin_signal)
        {
            // The input length is set by Form1.CCD_DATA_PACK_SIZE, not by origin_signal.Length.
            // origin_signal must therefore hold at least that many samples, and at least 2 for the
            // end extrapolation.
            int origindatalength = Form1.CCD_DATA_PACK_SIZE;
            int outputlength = 2048;  //插值后的数据量
            double[] process = new double[outputlength];
            double[] interpolation_TEMP = new double[origindatalength + 3];
            // m is the integer upsampling factor, 2048 / length rounded by Math.Round on decimal,
            // which rounds halves to even. For example, 1024 samples give m = 2 and exactly 2048
            // outputs. If the length is 2048 or more, m stays 0, no points are written, and the
            // result is all zeros.
            decimal m = 0;
            if (origindatalength < outputlength)
            {
                m = Math.Round(outputlength / (decimal)origindatalength); //获取插值的倍数
            }
            for (int i = 0; i < origindatalength; i++)            //插值数据构造
            {
                interpolation_TEMP[1 + i] = origin_signal[i];
            }
            // Phantom end points continue the line through the first two and last two samples,
            // giving the spline a neighbour beyond each end. The extra last slot repeats the final
            // sample to serve as p3 of the last segment.
            interpolation_TEMP[0] = 2 * origin_signal[0] - origin_signal[1];
            interpolation_TEMP[origindatalength + 1] = 2 * origin_signal[origindatalength - 1] - origin_signal[origindatalength - 2];
            interpolation_TEMP[origindatalength + 2] = origin_signal[origindatalength - 1];
            int t = 0;
            // Catmull-Rom spline between p1 and p2 at u = 1/m, 2/m, ... 1. For factor m this
            // writes origindatalength*m values; e.g. 500*4 = 2000, leaving the last 48 at 0, while
            // a rounding up past 2048 would overflow process.
            for (int k = 1; k < origindatalength + 1; k++)              //循环
            {
                double p0 = interpolation_TEMP[k - 1];
                double p1 = interpolation_TEMP[k];
                double p2 = interpolation_TEMP[k + 1];
                double p3 = interpolation_TEMP[k + 2];
                for (int n = 0; n < m; n++)
                {
                    // u runs 1/m … 1, and at u = 1 the formula reduces to p2, so each segment ends
                    // exactly on the next sample. The output therefore starts just after
                    // origin_signal[0], and the last segment heads toward the extrapolated point.
                    // Example: m = 2 gives u = 0.5, then 1.
                    double u = (double)((n + 1) * (1 / m));
                    double u2 = u * u;
                    double u3 = u2 * u;
                    process[t] = 0.5 * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u2
                        + (3 * p1 - p0 - 3 * p2 + p3) * u3);
                    t++;
                }
            }
            return process;
        }

    }
}
