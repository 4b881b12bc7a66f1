/*
 * Minimizes a multivariable function with the Nelder–Mead downhill simplex method. Minimize builds
 * a simplex of dimensions+1 vertices around a start point and runs reflection, stretch,
 * contraction and shrink steps until the best and worst vertices agree per coordinate. It then
 * restarts from the result once or twice. The nested Simplex keeps its vertex array sorted by
 * function value, so Best, SecondWorst and Worst are plain index lookups, and every step must
 * restore that order.
 */
using System;

using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
    public static class NonlinearMinimizationService
    {
        private class Simplex
        {
            // vertices is sorted at each iteration to have the best at index 0 and the worst point at the end
            private Vertex[] vertices;

            #region Static stuff

            /// <summary>
            /// Vertex 0 is a copy of point, and vertex k (k ≥ 1) is point shifted by stepSize[k-1]
            /// along axis k-1; e.g. point (1,1) with steps (0.5,0.2) gives (1,1), (1.5,1), (1,1.2).
            /// Each vertex is evaluated and the array sorted, so the ordering holds from the start.
            /// </summary>
            public static Simplex FromSinglePoint(double[] point, double[] stepSize, IMinimizableFunction model)
            {
                int dimensions = model.Dimensions;
                var simplex = new Simplex(dimensions);
                for (int vertex = 0; vertex < (dimensions + 1); vertex++)
                {
                    for (int i = 0; i < point.Length; i++)
                        simplex.vertices[vertex].Position[i] = point[i];
                    if (vertex > 0)
                        simplex.vertices[vertex].Position[vertex - 1] += stepSize[vertex - 1];
                    simplex.vertices[vertex].Value = model.EvaluateAt(simplex.vertices[vertex].Position);
                }
                Array.Sort(simplex.vertices);
                return simplex;
            }

            #endregion Static

            /// <summary>
            /// Runs at most 1000 iterations and throws AlgorithmException if the simplex has not
            /// converged by then; it returns the best vertex's own position array.
            /// </summary>
            public double[] Minimize(IMinimizableFunction model, double[] tolerance)
            {
                for (int iteration = 0; iteration < 1000; iteration++)
                {
                    // Converged when best and worst positions differ by no more than that
                    // coordinate's tolerance in every coordinate; the middle vertices are not
                    // checked.
                    bool converged = true;
                    for (int i = 0; i < tolerance.Length; i++)
                        if (Math.Abs(Best.Position[i] - Worst.Position[i]) > tolerance[i])
                        {
                            converged = false;
                            break;
                        }

                    if(converged)
                        return Best.Position;


                    var pBase = X0;
                    // Reflection mirrors the worst vertex through the centroid: 2·x0 − worst.
                    var pReflection = LinearCombination(2, pBase, -1, Worst.Position);
                    var vReflection = model.EvaluateAt(pReflection);

                    // Accept the reflection when it beats the second-worst but not the best;
                    // ReplaceWorstPoint drops the worst vertex.
                    if (Best.Value < vReflection && vReflection < SecondWorst.Value)
                    {
                        ReplaceWorstPoint(new Vertex(pReflection, vReflection));
                    }
                    else if (vReflection <= Best.Value)
                    {
                        // Stretch goes twice as far past the centroid, x0 + 2·(x0 − worst), and is
                        // kept only if it beats the reflection.
                        var pStretch = LinearCombination(2, pReflection, -1, pBase);
                        var vStretch = model.EvaluateAt(pStretch);
                        if (vStretch < vReflection)
                            ReplaceWorstPoint(new Vertex(pStretch, vStretch));
                        else
                            ReplaceWorstPoint(new Vertex(pReflection, vReflection));
                    }
                    else
                    {
                        // If the reflection still beats the worst, try the midpoint of worst and
                        // centroid; if it is not below the worst, go straight to the shrink.
                        if (SecondWorst.Value <= vReflection && vReflection < Worst.Value)
                        {
                            var pContraction1 = LinearCombination(0.5, Worst.Position, 0.5, pBase);
                            var vContraction1 = model.EvaluateAt(pContraction1);
                            if (vContraction1 <= vReflection)
                            {
                                ReplaceWorstPoint(new Vertex(pContraction1, vContraction1));
                                continue;
                            }
                        }
                        // Shrink: every vertex except the best moves halfway toward it and is
                        // re-evaluated; these in-place edits break the ordering, so the array is
                        // re-sorted.
                        for (int i = 1; i < vertices.Length; i++)
                        {
                            vertices[i].Position = LinearCombination(0.5, vertices[0].Position, 0.5, vertices[i].Position);
                            vertices[i].Value = model.EvaluateAt(vertices[i].Position);
                        }
                        Array.Sort(vertices);
                    }
                }
                throw new AlgorithmException("No convergence");
            }


            private Simplex(int dimensions)
            {
                this.vertices = new Vertex[dimensions + 1];
                for (int i = 0; i < this.vertices.Length; i++)
                    this.vertices[i] = new Vertex(dimensions);
            }

            private Vertex Best
            {
                get { return this.vertices[0]; }
            }

            private Vertex Worst
            {
                get { return this.vertices[this.vertices.Length - 1]; }
            }

            private Vertex SecondWorst
            {
                get { return this.vertices[this.vertices.Length - 2]; }
            }

            private double[] X0
            {
                get
                {
                    // Centroid of every vertex except the worst; p0 equals the dimension count, so
                    // it is both vector length and divisor. E.g. (0,0) and (2,4) give (1,2).
                    var p0 = this.vertices.Length - 1;
                    var x0 = new double[p0];
                    for (int d = 0; d < p0; d++)
                    {
                        for (int v = 0; v < p0; v++)
                        {
                            x0[d] += this.vertices[v].Position[d] / p0;
                        }
                    }
                    return x0;
                }
            }

            private void ReplaceWorstPoint(Vertex point)
            {
                // Inserts before the first vertex with an equal or larger value and shifts the
                // rest right, overwriting the last slot; e.g. values 1,3,5,9 plus 4 become
                // 1,3,4,5. Callers only pass values below the worst, so the index stays inside the
                // array.
                int index = 0;
                while (index < vertices.Length && vertices[index].Value < point.Value)
                    index++;

                for (int i = vertices.Length - 1; i > index; i--)
                    vertices[i] = vertices[i - 1];

                vertices[index] = point;
            }

            private static double[] LinearCombination(double a1, double[] x1, double a2, double[] x2)
            {
                var dim = x1.Length;
                var result = new double[dim];
                for (int i = 0; i < dim; i++)
                    result[i] = a1 * x1[i] + a2 * x2[i];
                return result;
            }

            private class Vertex : IComparable<Vertex>
            {
                public Vertex(double[] position, double value)
                {
                    this.Position = position;
                    this.Value = value;
                }

                public Vertex(int dimensions)
                {
                    this.Position = new double[dimensions];
                }

                public double[] Position;
                public double Value;

                /// <summary>
                /// Orders by function value only, so Array.Sort puts the lowest value first.
                /// </summary>
                public int CompareTo(Vertex other)
                {
                    return this.Value.CompareTo(other.Value);
                }
            }
        }

        public static double[] Minimize(IMinimizableFunction function, double[] startingPoint, double[] stepSize,
                                        double[] tolerances)
        {
            // Each later run builds a fresh simplex with the original step sizes around the
            // previous result.
            double[] result1 = Simplex.FromSinglePoint(startingPoint, stepSize, function).Minimize(function, tolerances);
            double[] result2 = Simplex.FromSinglePoint(result1, stepSize, function).Minimize(function, tolerances);
            // If the second run lands within tolerance of the first, its answer is returned;
            // otherwise the third run's result is returned with no further check.
            if (ArePointsEqual(result1, result2, tolerances))
                return result2;
            return Simplex.FromSinglePoint(result2, stepSize, function).Minimize(function, tolerances);
        }

        private static bool ArePointsEqual(double[] p1, double[] p2, double[] tolerances)
        {
            for (int dimension = 0; dimension < p1.Length; dimension++)
                if (Math.Abs(p1[dimension] - p2[dimension]) > tolerances[dimension])
                    return false;
            return true;
        }
    }
}
