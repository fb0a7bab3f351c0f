/*
 * Gathers transform matrices into fixed arrays of 1023 and draws them with
 * `Graphics.DrawMeshInstanced`, one call per array. Callers either `Clear`, add matrices and call
 * `Draw`, or use a `Draw` overload that does all three steps. Arrays are kept in a list between
 * uses and refilled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Utility.Graphic
{
    public class MashInstanceDrawer
    {
        /// <summary>
        /// 1023 is Unity's per-call instance limit for `DrawMeshInstanced`.
        /// </summary>
        const int BatchSize = 1023;

        //绑定参数
        public Mesh mesh;
        public Material material;
        public MaterialPropertyBlock properties;
        public int layer;
        public Camera camera;
        public LightProbeProxyVolume lightProbeProxyVolume;
        public int fogGoIndex;

        //绘制参数
        public ShadowCastingMode castShadows = ShadowCastingMode.On;
        public bool recieveShadows = true;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public Matrix4x4 originalMatrix4x4 = Matrix4x4.identity;

        //Instance数量控制
        int batchIndex;
        int perBatchIndex;
        Matrix4x4[] array;
        List<Matrix4x4[]> matricesList = new List<Matrix4x4[]>();

        public MashInstanceDrawer()
        {
            Clear();
        }

        /// <summary>
        /// Only resets the counters. Old arrays and their contents stay in the list and are
        /// overwritten as new matrices arrive.
        /// </summary>
        public void Clear()
        {
            batchIndex = 0;
            perBatchIndex = 0;
            array = GetArray(0);
        }

        public void AddMatrix(Matrix4x4 matrix)
        {
            // The drawer rolls over to a new array only when another matrix arrives, so exactly
            // 1023 matrices fill batch 0 and leave `batchIndex` at 0.
            if (perBatchIndex >= BatchSize)
            {
                batchIndex++;
                perBatchIndex = 0;
                array = GetArray(batchIndex);
            }

            array[perBatchIndex] = matrix;
            perBatchIndex++;
        }

        public void AddMatrices(IEnumerable<Matrix4x4> matrices)
        {
            foreach (var matrice in matrices)
            {
                AddMatrix(matrice);
            }
        }

        public void AddMatrices<T>(IEnumerable<T> sources, System.Func<T, Matrix4x4> matrixGetter)
        {
            foreach (var v in sources)
            {
                // `originalMatrix4x4` is multiplied on the right, so it is applied before the
                // getter's transform. The plain matrix overloads do not apply it.
                AddMatrix(matrixGetter(v) * originalMatrix4x4);
            }
        }

        public void AddMatrices<T>(IEnumerable<T> sources, System.Func<T, Matrix4x4?> matrixGetter)
        {
            foreach (var v in sources)
            {
                var matrix = matrixGetter(v);
                if (matrix != null)
                {
                    AddMatrix((Matrix4x4)matrix * originalMatrix4x4);
                }
            }
        }

        public void Draw()
        {
            for (int i = 0; i <= batchIndex; i++)
            {
                // With 2500 matrices, the batches drawn hold 1023, 1023 and 454 instances. Entries
                // past the last count are stale and are not drawn.
                int instanceCount = i == batchIndex ? perBatchIndex : BatchSize;
                Graphics.DrawMeshInstanced(mesh, 0, material, matricesList[i],
                    instanceCount, properties, castShadows, recieveShadows, layer,
                    camera, lightProbeUsage, lightProbeProxyVolume);
            }
        }

        public void Draw(IEnumerable<Matrix4x4> matrices)
        {
            Clear();
            AddMatrices(matrices);
            Draw();
        }

        public void Draw<T>(IEnumerable<T> sources, System.Func<T, Matrix4x4> matrixGetter)
        {
            Clear();
            AddMatrices(sources, matrixGetter);
            Draw();
        }

        public void Draw<T>(IEnumerable<T> sources, System.Func<T, Matrix4x4?> matrixGetter)
        {
            Clear();
            AddMatrices(sources, matrixGetter);
            Draw();
        }

        private Matrix4x4[] GetArray(int batchIndex)
        {
            // At most one array is appended per call because `batchIndex` only grows by one at a
            // time.
            if (matricesList.Count <= batchIndex)
            {
                matricesList.Add(new Matrix4x4[BatchSize]);
            }
	        return matricesList[batchIndex];
        }
    }
}
