/*
 * Scores a terminator made of an A-tail, a stem-loop, a spacer and a T-tail. The stem-loop is
 * folded with a nearest-neighbour dynamic program, and a position-weighted dinucleotide sum over
 * the spacer and tail is added to it. The public set…Data methods fill the energy tables from text
 * files under algorithm3_data, and they have to run before FreeEnergy, because nothing here loads
 * them otherwise. FreeEnergy stores the four sequences in static fields and encodes them. It then
 * fills G_matrix one diagonal at a time through G, which keeps the cheapest of EnergyH, EnergyS
 * plus the inner cell, and GBI, and finally retraces those choices into a 0/1 pairing string.
 * Energies stay integer tenths inside the matrix and are divided by 10 at the end; all state is
 * static and overwritten by each call.
 */
using System;
using System.IO;

namespace TTEC
{
    public class Algorithm3
    {
        #region 引数
        /// <summary>
        /// Stem-loop sequence passed to FreeEnergy; its length N sizes G_matrix, GBI_Next_Pair and
        /// Secondary_Structure.
        /// </summary>
        static string stemLoop;
        /// <summary>
        /// Characters of stemLoop after U has been replaced by T; EnergyH builds its triloop and
        /// tetraloop lookup keys from these.
        /// </summary>
        static char[] stemLoopchar_array;
        /// <summary>
        /// Base codes of stemLoop, one per position, parallel to stemLoopchar_array; every table
        /// lookup in the folding code indexes with these codes.
        /// </summary>
        static int[] stemloop_array;

        /// <summary>
        /// Only the length of atail is used, as leading zeros in Full_Structure.
        /// </summary>
        static string atail;

        /// <summary>
        /// ttail and spacer are read only by TdeltaG and Fullstructure_string; TdeltaG looks at no
        /// more than the first 12 bases of ttail.
        /// </summary>
        static string ttail;
        static string spacer;
        /// <summary>
        /// Characters of spacer followed by ttail; U is left as it is here and is mapped to code 3
        /// in ttail_spacer_array.
        /// </summary>
        static char[] ttail_spacerchar_array;
        /// <summary>
        /// Base codes of spacer + ttail, which TdeltaG reads as adjacent pairs (i, i+1).
        /// </summary>
        static int[] ttail_spacer_array;

        /// <summary>
        /// Row 0 holds hairpin sizes (EnergyH), row 1 bulge sizes and row 2 interior sizes
        /// (EnergyBI); the column is the loop size minus 1, so sizes 1 to 30 are covered.
        /// </summary>
        static int[,] loopsize_data = new int[3, 30];       //ループ－サイズデータ
        /// <summary>
        /// Indexed [5' base of the outer pair, its 3' partner, base after the 5' one, base before
        /// the 3' one], which is the order EnergyS and the size-1 bulge case use.
        /// </summary>
        static int[,,,] stackdata = new int[4, 4, 4, 4];   //スタック－データ
        /// <summary>
        /// Same index order as stackdata, with the mismatch next to the closing pair of a hairpin;
        /// EnergyH adds it for loops of four or more bases.
        /// </summary>
        static int[,,,] tstack_H_data = new int[4, 4, 4, 4];  //末端スタック(ヘアピンループ)－データ
        /// <summary>
        /// Same index order; EnergyBI adds one entry for each closing pair of a large or 1x3
        /// interior loop.
        /// </summary>
        static int[,,,] tstack_I_data = new int[4, 4, 4, 4];  //末端スタック(内部ループ)－データ
        /// <summary>
        /// Each line starts with a 5-character loop, closing pair included, and carries a
        /// 3-character integer bonus at offset 6.
        /// </summary>
        static string[] triloop_data = new string[16];  //トライループ－データ
        /// <summary>
        /// Each line starts with a 6-character loop, closing pair included, and carries a bonus at
        /// offset 7; 13 lines per closing pair in the order AT, CG, GC, TA, GT, TG.
        /// </summary>
        static string[] tetraloop_data = new string[78];  //テトラループ－データ
        /// <summary>
        /// The first two indices are pair codes 0-5 (AU, CG, GC, UA, GU, UG) for the outer and
        /// inner pair; the last three are unpaired bases.
        /// </summary>
        static double[, , , ,] interior_1x2_data = new double[6, 6, 4, 4, 4];   //内部ループ(1×2)－データ
        /// <summary>
        /// [outer pair code, inner pair code, first mismatch as 4*a+b, second mismatch as 4*a+b];
        /// values are read as doubles and scaled by 10 where they are used.
        /// </summary>
        static double[, , ,] interior_2x2_data = new double[6, 6, 16, 16];  //内部ループ(2×2)－データ
        /// <summary>
        /// One value per ordered dinucleotide at index first*4+second; for example, T followed by A
        /// is 3*4+0 = 12.
        /// </summary>
        static double[] duplex_data = new double[16]; //ターミネータ－テール－データ
        #endregion

        #region 引数の初期設定
        /// <summary>
        /// ターミネータースコアの合計
        /// </summary>
        public static double freeEnergy;

        /// <summary>
        /// ターミネータ－テール部分(Stem-loopからRNA-Pol離脱まで)の自由エネルギー
        /// </summary>
        public static double tsEnergy;

        /// <summary>
        /// ターミネータ－Stem-loopの自由エネルギー
        /// </summary>
        public static double hairpinEnergy;

        /// <summary>
        /// ターミネータ－の効率[%]
        /// </summary>
        public static double terminatorefficiency;

        /// <summary>
        /// Cap on the total unpaired bases of a bulge or interior loop that GBI searches.
        /// </summary>
        static int maxIsize = 15;
        /// <summary>
        /// Hairpin loops must have fewer unpaired bases than this (EnergyH tests l &lt; maxHsize),
        /// so the largest is 14.
        /// </summary>
        static int maxHsize = 15;
        /// <summary>
        /// Upper triangle only: [i,j] is the best energy of i..j in tenths, with 999 on the four
        /// shortest diagonals; cells below the diagonal stay 0.
        /// </summary>
        static int[,] G_matrix;
        /// <summary>
        /// For each span, the inner pair that GBI picked, stored as the decimal digits of k
        /// followed by those of l; Structure_Traceback splits it again.
        /// </summary>
        static string[,] GBI_Next_Pair;
        /// <summary>
        /// 1 for each base marked paired by Structure_Traceback, 0 otherwise; it is reallocated,
        /// and so zeroed, by setGMatrix on every FreeEnergy call.
        /// </summary>
        static int[] Secondary_Structure;
        #endregion

        #region 前処理
        /// <summary>
        /// 引数に基づいてSteamLoopの配列を設定する
        /// </summary>
        static void setStemLoopArray()
        {
            // Bases are coded A=0, C=1, G=2, T or U=3, so a pair test can use sums: 3 for A-T or
            // C-G, 5 for G-T. U is read as T, so the triloop and tetraloop lookups, which are
            // written with T, match RNA input too.
            stemLoopchar_array = stemLoop.Replace('U', 'T').ToCharArray();

            // Any character other than A, C, G or T keeps the array default 0, the same code as A.
            stemloop_array = new int[stemLoop.Length];
            for (int i = 0; i < stemLoop.Length; i++)
            {
                if (stemLoopchar_array[i] == 'A') stemloop_array[i] = 0;
                if (stemLoopchar_array[i] == 'C') stemloop_array[i] = 1;
                if (stemLoopchar_array[i] == 'G') stemloop_array[i] = 2;
                if (stemLoopchar_array[i] == 'T') stemloop_array[i] = 3;
            }
        }

        /// <summary>
        /// 引数に基づいてTテール＋Spacerの配列を設定する
        /// </summary>
        static void setTtail_SpacerArray()
        {
            // Spacer comes first, so TdeltaG's position bands count from the start of the spacer.
            string ttail_spacer = spacer + ttail;

            ttail_spacerchar_array = ttail_spacer.ToCharArray();

            ttail_spacer_array = new int[ttail_spacer.Length];
            for (int i = 0; i < ttail_spacer.Length; i++)
            {
                if (ttail_spacerchar_array[i] == 'A') ttail_spacer_array[i] = 0;
                if (ttail_spacerchar_array[i] == 'C') ttail_spacer_array[i] = 1;
                if (ttail_spacerchar_array[i] == 'G') ttail_spacer_array[i] = 2;
                if (ttail_spacerchar_array[i] == 'T' || ttail_spacerchar_array[i] == 'U') ttail_spacer_array[i] = 3;
            }
        }

        /// <summary>
        /// 塩基スタック－データの初期設定
        /// </summary>
        public static void setStackData()
        {
            // Reads 16 lines: i picks a group of four lines and j the line within the group. Each
            // line holds four 15-character blocks at a 16-character stride, and each block holds
            // four 3-character fields at a 4-character stride.
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/stack.txt");    //ファイル名(経路含む)を指定して、構文作成
            string line;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    line = file.ReadLine();
                    for (int k = 0; k < 4; k++)
                    {
                        string strLine = line.Substring(16 * k, 15);
                        for (int l = 0; l < 4; l++)
                        {
                            string field = strLine.Substring(4 * l, 3);
                            // The block index k is stored as the second index and the line index j
                            // as the third. For example, the third line (i=0, j=2), second block
                            // (k=1), fourth field (l=3), at characters 28-30, goes to
                            // stackdata[0,1,2,3].
                            stackdata[i, k, j, l] = Convert.ToInt32(field);
                        }
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// ターミネータステッキング（ヘアピンループ）－データの初期設定
        /// </summary>
        public static void setTStackHData()
        {
            // Same layout and the same index transposition as setStackData.
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/tstackhairpin.txt");
            string line;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    line = file.ReadLine();
                    for (int k = 0; k < 4; k++)
                    {
                        string strLine = line.Substring(16 * k, 15);
                        for (int l = 0; l < 4; l++)
                        {
                            string field = strLine.Substring(4 * l, 3);
                            tstack_H_data[i, k, j, l] = Convert.ToInt32(field);
                        }
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// ターミネータステッキング（内部ループ）－データの初期設定
        /// </summary>
        public static void setTStackIData()
        {
            // Same layout and the same index transposition as setStackData.
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/tstackinterior.txt");
            string line;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    line = file.ReadLine();
                    for (int k = 0; k < 4; k++)
                    {
                        string strLine = line.Substring(16 * k, 15);
                        for (int l = 0; l < 4; l++)
                        {
                            string field = strLine.Substring(4 * l, 3);
                            tstack_I_data[i, k, j, l] = Convert.ToInt32(field);
                        }
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// ループサイズデータの初期設定
        /// </summary>
        public static void setLoopSizeData()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/loop.txt");
            string line;

            // Reads 30 lines of three 3-character fields; the line number is the loop size minus
            // 1.
            for (int i = 0; i < 30; i++)
            {
                line = file.ReadLine();
                for (int j = 0; j < 3; j++)
                {
                    string field = line.Substring(4 * j, 3);
                    // File column j goes to row 2-j, so the first column feeds interior loops, the
                    // second feeds bulges and the third feeds hairpins.
                    loopsize_data[2 - j, i] = Convert.ToInt32(field);//Stackは1-3、Multiは0-2
                }
            }
            file.Close();
        }

        /// <summary>
        /// トライループデータの初期設定
        /// </summary>
        public static void setTriloopData()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/triloop.txt");

            // Whole lines are kept; EnergyH slices the key and the bonus out of them at lookup
            // time.
            for (int i = 0; i < 16; i++)
            {
                triloop_data[i] = file.ReadLine();
            }
            file.Close();
        }

        /// <summary>
        /// テトラループデータの初期設定
        /// </summary>
        public static void setTetraloopData()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/tetraloop.txt");
            // Line order matters: EnergyH scans fixed 13-line ranges chosen by the closing pair.
            for (int i = 0; i < 78; i++)
            {
                tetraloop_data[i] = file.ReadLine();
            }
            file.Close();
        }

        /// <summary>
        /// 内部ループ(2×2)データの初期設定
        /// </summary>
        public static void setInterior2x2Data()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/interior2x2.txt");
            string line;
            // Reads 6*6*16 = 576 lines; each group of 16 lines belongs to one outer/inner pair
            // combination.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    for (int k = 0; k < 16; k++)
                    {
                        line = file.ReadLine();
                        for (int l = 0; l < 16; l++)
                        {
                            // Fields are 4 characters at a 6-character stride, starting at offset
                            // 2.
                            string field = line.Substring(6 * l + 2, 4);
                            interior_2x2_data[i, j, k, l] = Convert.ToDouble(field);
                        }
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// 内部ループ(1×2)データの初期設定
        /// </summary>
        public static void setInterior_1x2_Data()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/interior1x2.txt");
            string line;
            // Reads 6*4*4 = 96 lines, grouped by outer pair i, then by the two unpaired bases j
            // and k.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        line = file.ReadLine();
                        for (int l = 0; l < 6; l++)
                        {
                            // Each line holds six 22-character blocks, one per inner pair l, at a
                            // 24-character stride from offset 2; each block holds four 4-character
                            // fields at a 6-character stride.
                            string strLine = line.Substring(24 * l + 2, 22);
                            for (int m = 0; m < 4; m++)
                            {
                                string field = strLine.Substring(6 * m, 4);
                                // The block index is stored second, so the stored order is [outer
                                // pair, inner pair, j, k, field], which matches the lookup [n, m,
                                // s, t, u] in EnergyBI.
                                interior_1x2_data[i, l, j, k, m] = Convert.ToDouble(field);
                            }
                        }
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// ターミネータ－テールデータの初期設定
        /// </summary>
        public static void setDuplex_Data()
        {
            StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "algorithm3_data/RNA_DNA.txt");
            string line = file.ReadLine();
            // A single line split on single spaces; the first 16 tokens fill duplex_data in
            // first*4+second order.
            string[] values = line.Split(' ');
            for (int i = 0; i < 16; i++)
            {
                duplex_data[i] = Convert.ToDouble(values[i]);
            }

            file.Close();
        }
        #endregion

        #region G(i,j)のG_matrixとG_IJ_Next_Pair[n,m]
        /// <summary>
        /// 設定の行列を初期設定する。
        /// </summary>
        static void setGMatrix()
        {
            // N×N tables for the spans i..j of the stem-loop; each FreeEnergy call allocates them
            // anew.
            G_matrix = new int[stemLoop.Length, stemLoop.Length];
            GBI_Next_Pair = new string[stemLoop.Length, stemLoop.Length];
            Secondary_Structure = new int[stemLoop.Length];

            // Spans with j-i below 4 cannot close a hairpin of three or more bases, so they get
            // the fixed 999 and are never computed.
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0, k = j; k < stemLoop.Length; i++, k++)
                {
                    G_matrix[i, k] = 999;
                }
            }
            // Diagonals are filled in order of increasing span, because G reads G_matrix[i+1, j-1]
            // and GBI reads G_matrix[k, l] for shorter spans, which must already be final.
            // Reversing this order would read unfilled zeros.
            for (int j = 4; j < stemLoop.Length; j++)
            {
                for (int i = 0, k = j; k < stemLoop.Length; i++, k++)
                {
                    G_matrix[i, k] = G(i, k);
                }
            }
        }
        #endregion
        /// <summary>
        /// 3つの値の最小値を返す。
        /// </summary>
        private static int min(int a, int b, int c)
        {
            // Ties go to the earliest argument, so equal values resolve in the order a, b, c.
            int min;
            if (a <= b)
            {
                if (a <= c) min = a;
                else min = c;
            }
            else
            {
                if (b <= c) min = b;
                else min = c;
            }

            return min;
        }

        /// <summary>
        /// Returns which option would win (0 = a, 1 = b, 2 = c), so Structure_Traceback can replay
        /// G's choice without storing it.
        /// </summary>
        private static int minObject(int a, int b, int c)
        {
            int min;
            if (a <= b)
            {
                if (a <= c) min = 0;
                else min = 2;
            }
            else
            {
                if (b < c) min = 1;
                else min = 2;
            }

            return min;
        }

        /// <summary>
        /// ターミネータ－テールの自由エネルギー
        /// </summary>
        public static double TdeltaG()
        {
            // Fixed starting term, to which each adjacent base step of spacer + ttail adds
            // duplex_data[first*4+second].
            double tmp = -3.1;
            string tail_spacer = spacer + ttail;
            // Up to 12 tail bases, every step of spacer + ttail is counted; past 12, the else
            // branch stops at the same point as a 12-base tail, so later bases add nothing.
            if (ttail.Length <= 12)
            {
                for (int i = 0, j = 1; i < tail_spacer.Length - 1; i++, j++)
                {
                    // Steps are weighted by position: steps 0 to spacer+4 count fully, the next
                    // four count half, and later ones count 0.01. With an empty spacer and an
                    // 8-base tail there are 7 steps, i = 0..4 full and i = 5, 6 half.
                    if (i < 5 + spacer.Length)
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]];
                    }
                    else if (i < 9 + spacer.Length)
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]] * 0.5;
                    }
                    else
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]] * 0.01;
                    }
                }
                return tmp;
            }
            else
            {
                // The last step used is i = spacer+10, pairing base spacer+10 with spacer+11,
                // exactly as for a 12-base tail.
                for (int i = 0, j = 1; i < 12 + spacer.Length - 1; i++, j++)
                {
                    if (i < 5 + spacer.Length)
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]];
                    }
                    else if (i < 9 + spacer.Length)
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]] * 0.5;
                    }
                    else
                    {
                        tmp += duplex_data[ttail_spacer_array[i] * 4 + ttail_spacer_array[j]] * 0.01;
                    }
                }
                return tmp;
            }
        }

        /// <summary>
        /// デルタGを求める
        /// </summary>
        /// <param name="i">i番目の塩基</param>
        /// <param name="j">j番目の塩基</param>
        private static int G(int i, int j)
        {
            // The cell is the cheapest of three options: (i,j) closes a hairpin, (i,j) stacks on
            // (i+1,j-1), or (i,j) closes a bulge or interior loop around some inner pair (k,l).
            if (j - i >= 4)
            {
                return min(EnergyH(i, j), EnergyS(i, j) + G_matrix[i + 1, j - 1], GBI(i, j));
            }
            // Shorter spans return the preset 999 already in the matrix.
            return G_matrix[i, j];
        }

        /// <summary>
        /// デルタGを求める
        /// </summary>
        /// <param name="i">i番目の塩基</param>
        /// <param name="j">j番目の塩基</param>
        private static int GBI(int i, int j)
        {
            // t starts at 9999 and stays there when no inner pair qualifies; in that case
            // GBI_Next_Pair[i,j] is not written.
            int t = 9999;
            int tmp;
            // Unpaired bases inside i..j minus 7; it is used as the loop-size cap when it is below
            // maxIsize, so the inner span l-k never drops below 6.
            int maxIsizeOver = (j - i - 1) - 7;
            if (maxIsizeOver >= maxIsize)
            {
                // The bound on l keeps (k-i-1)+(j-l-1) at or below maxIsize. For example, i=0,
                // j=30 gives k from 1 to 16 and l from 29 down to k+13.
                for (int k = i + 1; k <= i + maxIsize + 1; k++)
                {
                    for (int l = j - 1; l >= k + j - i - 2 - maxIsize; l--)
                    {
                        // Code sums 3 (A-T, C-G) or 5 (G-T) accept a pair; both (k,l) and
                        // (k+1,l-1) must pair, so the inner helix starts with two stacked pairs.
                        if ((stemloop_array[k + 1] + stemloop_array[l - 1]) == 3 || (stemloop_array[k + 1] + stemloop_array[l - 1]) == 5)
                        {
                            if ((stemloop_array[k] + stemloop_array[l]) == 3 || (stemloop_array[k] + stemloop_array[l]) == 5)
                            {
                                tmp = EnergyBI(i, j, k, l) + G_matrix[k, l];
                                // The test is >=, so on equal totals the candidate found later,
                                // with larger k or smaller l, replaces the earlier one.
                                if (t >= tmp)
                                {
                                    t = tmp;
                                    GBI_Next_Pair[i, j] = k.ToString() + l.ToString();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With 7 or fewer unpaired bases inside i..j, maxIsizeOver is at most 0 and no
                // interior loop is tried.
                if ((maxIsizeOver) > 0)
                {
                    // Same search as above, with the cap lowered to maxIsizeOver. For example,
                    // i=0, j=20 gives a cap of 12, k from 1 to 13 and l from 19 down to k+6.
                    for (int k = i + 1; k <= i + maxIsizeOver + 1; k++)
                    {
                        for (int l = j - 1; l >= k + j - i - 2 - maxIsizeOver; l--)
                        {
                            if ((stemloop_array[k + 1] + stemloop_array[l - 1]) == 3 || (stemloop_array[k + 1] + stemloop_array[l - 1]) == 5)
                            {
                                if ((stemloop_array[k] + stemloop_array[l]) == 3 || (stemloop_array[k] + stemloop_array[l]) == 5)
                                {
                                    tmp = EnergyBI(i, j, k, l) + G_matrix[k, l];
                                    if (t >= tmp)
                                    {
                                        t = tmp;
                                        GBI_Next_Pair[i, j] = k.ToString() + l.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return t;
        }


        /// <summary>
        /// 内部ループの自由エネルギー
        /// </summary>
        private static int EnergyBI(int i, int j, int k, int l)
        {
            // Unpaired bases between i and k on the 5' side.
            int i_k = k - i - 1;                    //i-k
            // Unpaired bases between l and j on the 3' side.
            int l_j = j - l - 1;                    //l-j
            int i_k_l_j_Isize = i_k + l_j;            //内部ループ全体
            // k=i+1 with l=j-1 leaves no loop; that case belongs to EnergyS, so the 9999 here
            // makes it lose.
            if (i_k_l_j_Isize < 1)
            {
                return 9999;
            }
            else if (!(i_k != 0 && l_j != 0))   //片側が0(バルジループ)
            {
                // Bulge: only one side has unpaired bases, and the size term comes from
                // loopsize_data row 1.
                int tmp = loopsize_data[1, i_k_l_j_Isize - 1];

                // A one-base bulge also adds the stacking energy of (i,j) on (k,l), as if the two
                // pairs were adjacent.
                if (i_k_l_j_Isize == 1)
                {
                    int i_Base = stemloop_array[i];
                    int j_Base = stemloop_array[j];
                    int k_Base = stemloop_array[k];
                    int l_Base = stemloop_array[l];
                    tmp += stackdata[i_Base, j_Base, k_Base, l_Base];
                }
                return tmp;

            }
            else if (!(i_k_l_j_Isize <= 4) || i_k == 3 || l_j == 3)//ターミナルミスマッチ効果による
            {
                // Loops of 5 or more unpaired bases, and 1x3 loops, which have no table of their
                // own, use the size penalty plus a terminal mismatch term on each closing pair.
                int tmp = loopsize_data[2, i_k_l_j_Isize - 1];

                int i_Base = stemloop_array[i];
                int j_Base = stemloop_array[j];
                int k_Base = stemloop_array[i + 1];
                int l_Base = stemloop_array[j - 1];
                // Mismatch of the outer pair (i,j) with the bases just inside it.
                tmp += tstack_I_data[i_Base, j_Base, k_Base, l_Base];

                // The inner pair is read as (l,k), with its neighbours l+1 and k-1, so that its
                // mismatch faces into the loop too.
                i_Base = stemloop_array[l];
                j_Base = stemloop_array[k];
                k_Base = stemloop_array[l + 1];
                l_Base = stemloop_array[k - 1];
                tmp += tstack_I_data[i_Base, j_Base, k_Base, l_Base];

                return tmp;
            }
            else
            {
                int tmp = 0;
                // What is left here are loops of 1x1, 2x2, 1x2 and 2x1 bases; 1x1 loops add a flat
                // 8 tenths with no table lookup.
                if (i_k == 1 && l_j == 1)
                {
                    tmp += 8;
                }
                if (i_k == 2 && l_j == 2)
                {
                    int n = 0, m = 0;

                    // Pair codes for the outer pair follow the interior table order; a combination
                    // not listed leaves n at 0.
                    if (stemloop_array[i] == 0 && stemloop_array[j] == 3) n = 0;        //AU
                    if (stemloop_array[i] == 1 && stemloop_array[j] == 2) n = 1;        //CG
                    if (stemloop_array[i] == 2 && stemloop_array[j] == 1) n = 2;        //GC
                    if (stemloop_array[i] == 3 && stemloop_array[j] == 0) n = 3;        //UA

                    if (stemloop_array[i] == 2 && stemloop_array[j] == 3) n = 4;         //GU
                    if (stemloop_array[i] == 3 && stemloop_array[j] == 2) n = 5;         //UG


                    if (stemloop_array[k] == 0 && stemloop_array[l] == 3) m = 0;
                    if (stemloop_array[k] == 1 && stemloop_array[l] == 2) m = 1;
                    if (stemloop_array[k] == 2 && stemloop_array[l] == 1) m = 2;
                    if (stemloop_array[k] == 3 && stemloop_array[l] == 0) m = 3;
                    if (stemloop_array[k] == 2 && stemloop_array[l] == 3) m = 4;
                    if (stemloop_array[k] == 3 && stemloop_array[l] == 2) m = 5;

                    // Row is the 5' mismatch next to (i,j) as 4*base(i+1)+base(j-1), and column is
                    // the mismatch next to (k,l) as 4*base(k-1)+base(l+1).
                    int i_Pair_and_l_Pair = (stemloop_array[i + 1]) * 4 + (stemloop_array[j - 1]);
                    int j_Pair_and_k_Pair = (stemloop_array[k - 1]) * 4 + (stemloop_array[l + 1]);

                    // Casting truncates toward zero, so a table value of 1.25 becomes 12 tenths
                    // and -1.25 becomes -12.
                    tmp += (int)(interior_2x2_data[n, m, i_Pair_and_l_Pair, j_Pair_and_k_Pair] * 10);//kcal/mol

                }
                // One unpaired base (i+1) on the 5' side and two (l+1, j-1) on the 3' side.
                if (i_k == 1 && l_j == 2)
                {
                    int n = 0, m = 0;
                    //i_k_true==1
                    if (stemloop_array[i] == 0 && stemloop_array[j] == 3) n = 0;
                    if (stemloop_array[i] == 1 && stemloop_array[j] == 2) n = 1;
                    if (stemloop_array[i] == 2 && stemloop_array[j] == 1) n = 2;
                    if (stemloop_array[i] == 3 && stemloop_array[j] == 0) n = 3;
                    if (stemloop_array[i] == 2 && stemloop_array[j] == 3) n = 4;
                    if (stemloop_array[i] == 3 && stemloop_array[j] == 2) n = 5;

                    //l_j_true==2
                    if (stemloop_array[k] == 0 && stemloop_array[l] == 3) m = 0;
                    if (stemloop_array[k] == 1 && stemloop_array[l] == 2) m = 1;
                    if (stemloop_array[k] == 2 && stemloop_array[l] == 1) m = 2;
                    if (stemloop_array[k] == 3 && stemloop_array[l] == 0) m = 3;
                    if (stemloop_array[k] == 2 && stemloop_array[l] == 3) m = 4;
                    if (stemloop_array[k] == 3 && stemloop_array[l] == 2) m = 5;

                    // s and u are the two bases on the long side and t is the single base, so the
                    // lookup is [outer pair, inner pair, l+1, i+1, j-1].
                    int s = stemloop_array[l + 1];
                    int t = stemloop_array[i + 1];
                    int u = stemloop_array[j - 1];
                    tmp += (int)(interior_1x2_data[n, m, s, t, u] * 10);//kcal/mol
                }
                // A 2x1 loop is looked at from the opposite side so that the 1x2 table fits: (l,k)
                // becomes the outer pair and (j,i) the inner one.
                if (i_k == 2 && l_j == 1)
                {
                    int n = 0, m = 0;
                    //i_k_true==2
                    if (stemloop_array[l] == 0 && stemloop_array[k] == 3) n = 0;
                    if (stemloop_array[l] == 1 && stemloop_array[k] == 2) n = 1;
                    if (stemloop_array[l] == 2 && stemloop_array[k] == 1) n = 2;
                    if (stemloop_array[l] == 3 && stemloop_array[k] == 0) n = 3;
                    if (stemloop_array[l] == 2 && stemloop_array[k] == 3) n = 4;
                    if (stemloop_array[l] == 3 && stemloop_array[k] == 2) n = 5;

                    //l_j_true==1
                    if (stemloop_array[j] == 0 && stemloop_array[i] == 3) m = 0;
                    if (stemloop_array[j] == 1 && stemloop_array[i] == 2) m = 1;
                    if (stemloop_array[j] == 2 && stemloop_array[i] == 1) m = 2;
                    if (stemloop_array[j] == 3 && stemloop_array[i] == 0) m = 3;
                    if (stemloop_array[j] == 2 && stemloop_array[i] == 3) m = 4;
                    if (stemloop_array[j] == 3 && stemloop_array[i] == 2) m = 5;

                    // After rotating the loop, i+1 and k-1 form the two-base side and j-1 is the
                    // single base, in the same slot order as the 1x2 case.
                    int s = stemloop_array[i + 1];
                    int t = stemloop_array[j - 1];
                    int u = stemloop_array[k - 1];
                    tmp += (int)(interior_1x2_data[n, m, s, t, u] * 10);
                }
                return tmp;
            }
        }

        /// <summary>
        /// ヘアピンループの自由エネルギー
        /// </summary>
        private static int EnergyH(int i, int j)
        {
            // Unpaired bases enclosed by the pair (i,j).
            int l = j - i - 1;
            int tmp = 0;
            // Loops of 3 to 14 bases are scored; others get 9999 so G never prefers them.
            if ((l >= 3) && (l < maxHsize))
            {
                tmp += loopsize_data[0, l - 1];
                string loop;
                if (l == 3)
                {
                    // The key runs from i to j, closing pair included, to match the 5-character
                    // entries; for example, i=2, j=6 gives five characters.
                    loop = "";
                    for (int n = i; n <= j; n++)
                    {
                        loop += stemLoopchar_array[n];
                    }
                    for (int n = 0; n < 16; n++)
                    {
                        // Every matching line adds its bonus; a loop with no matching line keeps
                        // only the size term.
                        if (loop.CompareTo(triloop_data[n].Substring(0, 5)) == 0)
                        {
                            tmp += Convert.ToInt32(triloop_data[n].Substring(6, 3));
                        }
                    }
                }
                // Tetraloop keys are 6 characters, and only the 13 lines for this closing pair are
                // searched.
                if (l == 4)
                {
                    loop = "";
                    for (int n = i; n <= j; n++)
                    {
                        loop += stemLoopchar_array[n];
                    }

                    if (stemLoopchar_array[i] == 'A' && stemLoopchar_array[j] == 'T')
                    {
                        for (int n = 0; n < 13; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                    if (stemLoopchar_array[i] == 'C' && stemLoopchar_array[j] == 'G')
                    {
                        for (int n = 13; n < 26; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                    if (stemLoopchar_array[i] == 'G' && stemLoopchar_array[j] == 'C')
                    {
                        for (int n = 26; n < 39; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                    if (stemLoopchar_array[i] == 'T' && stemLoopchar_array[j] == 'A')
                    {
                        for (int n = 39; n < 52; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                    if (stemLoopchar_array[i] == 'G' && stemLoopchar_array[j] == 'T')
                    {
                        for (int n = 52; n < 65; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                    if (stemLoopchar_array[i] == 'T' && stemLoopchar_array[j] == 'G')
                    {
                        for (int n = 65; n < 78; n++)
                        {
                            if (loop.CompareTo(tetraloop_data[n].Substring(0, 6)) == 0)
                            {
                                tmp += Convert.ToInt32(tetraloop_data[n].Substring(7, 3));
                            }
                        }
                    }
                }
                // Loops of four or more bases get a terminal mismatch term; triloops get the size
                // term and any bonus only.
                if (l > 3)
                {
                    int i_base = stemloop_array[i];
                    int j_base = stemloop_array[j];
                    int i_n_base = stemloop_array[i + 1];
                    int j_pre_base = stemloop_array[j - 1];
                    tmp += tstack_H_data[i_base, j_base, i_n_base, j_pre_base];
                }
            }
            else
            {
                tmp += 9999;
            }
            return tmp;
        }

        /// <summary>
        /// デルタGを求める
        /// </summary>
        /// <param name="i">i番目の塩基</param>
        /// <param name="j">j番目の塩基</param>
        private static int EnergyS(int i, int j)
        {
            // Requires the inner pair (i+1,j-1) to span at least 4, so it can still close a
            // hairpin of three or more bases; shorter spans get 9999.
            if (j - i >= 6)
            {
                int i_base = stemloop_array[i];
                int j_base = stemloop_array[j];
                int i_n_base = stemloop_array[i + 1];
                int j_pre_base = stemloop_array[j - 1];
                // Stacking of the pair (i,j) on the pair (i+1,j-1).
                return stackdata[i_base, j_base, i_n_base, j_pre_base];
            }
            else
            {
                return 9999;
            }
        }


        #region 二次構造の再構築
        /// <summary>
        /// 二次構造
        /// </summary>
        public static string Structure;

        /// <summary>
        /// G(0,N-1)を実行し、Traceback()してから、二次構造をStructureを返す。
        /// </summary>
        public static string Traceback_string()
        {
            // Marks come from Secondary_Structure, so setGMatrix must already have filled G_matrix
            // and allocated that array for this sequence.
            string structure = "";
            Structure_Traceback(0, stemLoop.Length - 1);
            for (int i = 0; i < stemLoop.Length; i++)
            {
                // Each int is appended as one digit, giving a 0/1 string of length N that marks
                // paired bases but not their partners.
                structure += Secondary_Structure[i];
            }
            return structure;
        }

        /// <summary>
        /// マトリックスのｉｊから二次構造Structure_Tracebackを返す。
        /// </summary>
        /// <param name="i">i番目の塩基</param>
        /// <param name="j">j番目の塩基</param>
        private static void Structure_Traceback(int i, int j)
        {

            int trace = 0;
            // Spans shorter than 4 are never folded, so they stay 0.
            if (j - i >= 4)
            {
                // Recomputes the three options G compared and takes the index of the winner; GBI
                // is run again, and it rewrites GBI_Next_Pair[i,j] with the same pair.
                trace = minObject(EnergyH(i, j), EnergyS(i, j) + G_matrix[i + 1, j - 1], GBI(i, j));
                if (trace == 0)
                {
                    // Hairpin: the closing pair is marked and the trace ends here.
                    Secondary_Structure[i] = 1;
                    Secondary_Structure[j] = 1;
                }

                if (trace == 1)
                {
                    Secondary_Structure[i] = 1;
                    Secondary_Structure[j] = 1;

                    Structure_Traceback(i + 1, j - 1);
                }

                if (trace == 2)
                {
                    Secondary_Structure[i] = 1;
                    Secondary_Structure[j] = 1;
                    int next_i = 0;
                    int next_j = 0;
                    // The key is split by its length; since k < l, a 3-character key is always a
                    // one-digit k followed by a two-digit l. For example, "517" gives k=5 and
                    // l=17.
                    if (GBI_Next_Pair[i, j].Length == 2)
                    {
                        next_i = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(0, 1));
                        next_j = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(1, 1));
                    }
                    if (GBI_Next_Pair[i, j].Length == 3)
                    {
                        next_i = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(0, 1));
                        next_j = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(1, 2));
                    }
                    if (GBI_Next_Pair[i, j].Length == 4)
                    {
                        next_i = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(0, 2));
                        next_j = Convert.ToInt32(GBI_Next_Pair[i, j].Substring(2, 2));
                    }


                    // Continues from the inner pair, so the bases skipped between the two pairs
                    // stay 0.
                    Structure_Traceback(next_i, next_j);
                }

            }
        }
        #endregion

        /// <summary>
        /// ターミネータ－テールも含める二次構造Full_Structureを返す。
        /// </summary>
        public static string Full_Structure;

        /// <summary>
        /// ０＋ターミネータの二次構造＋スペーサ＋Tテールを返す。
        /// </summary>
        private static string Fullstructure_string()
        {
            // Builds a string as long as atail + stem-loop + spacer + ttail, with 0 everywhere
            // outside the stem-loop's own marks.
            string fullStructure = "";
            for (int i = 0; i < atail.Length; i++)
            {
                fullStructure += "0";
            }
            fullStructure += Structure;
            for (int i = 0; i < (ttail.Length + spacer.Length); i++)
            {
                fullStructure += "0";
            }
            return fullStructure;
        }

        /// <summary>
        /// 効率を求める
        /// </summary>
        private static double efficiency()
        {
            return 0.0;
        }

        /// <summary>
        /// ターミネータ－テール部分(Stem-loopからRNA-Pol離脱まで)の自由エネルギーを求める
        /// </summary>
        public static double FreeEnergy(string atail_string, string stemloop_string, string spacer_string, string ttail_string)
        {
            // These static inputs are read by every later step, so they must be set first.
            atail = atail_string;
            stemLoop = stemloop_string;
            spacer = spacer_string;
            ttail = ttail_string;

            setStemLoopArray();
            setTtail_SpacerArray();

            // Needs stemloop_array from setStemLoopArray and the loaded tables; it also allocates
            // Secondary_Structure for the traceback.
            setGMatrix();//G(0,length-1)

            // Full_Structure needs this Structure, so the traceback has to come first.
            Structure = Traceback_string();//G(0,length-1)

            Full_Structure = Fullstructure_string();

            // Needs ttail_spacer_array from setTtail_SpacerArray.
            tsEnergy = TdeltaG();
            // Best energy of the whole stem-loop in tenths; a sequence shorter than 5 bases has
            // only the preset 999 here, which gives 99.9.
            hairpinEnergy = G_matrix[0, stemLoop.Length - 1];
            hairpinEnergy /= 10.0;
            // The returned total is also kept in freeEnergy, next to its two parts.
            freeEnergy = hairpinEnergy + tsEnergy;
            return freeEnergy;
        }
    }
}
