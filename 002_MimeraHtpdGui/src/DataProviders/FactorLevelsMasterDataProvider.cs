/*
 * Owns a fixed set of four FactorLevelsDataProvider slots and fills them with the workspace
 * design's non-hidden factors, in order. Update binds the first visible factor to slot 1, the
 * second to slot 2 and so on. Remaining slots are set to unused, and factors beyond the fourth are
 * not shown. Disposing the master disposes all four slots.
 */
using Mimera.Htpd.MLC;
using System.Collections.Generic;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class FactorLevelsMasterDataProvider : BaseDataProvider
    {
        private List<FactorLevelsDataProvider> dataProviders;

        public FactorLevelsMasterDataProvider(Workspace workspace)
        {
            Workspace = workspace;
            dataProviders = new List<FactorLevelsDataProvider>();

            // Slot numbers 1 to 4 become each provider's factorNumber.
            for (int i = 1; i <= 4; i++)
            {
                dataProviders.Add(new DataProviders.FactorLevelsDataProvider(workspace, i));
            }

            Update();
        }

        public FactorLevelsDataProvider[] Providers
        {
            // Each read returns a new array, but it holds the same provider objects.
            get { return dataProviders.ToArray(); }
        }

        /// <summary>
        /// Call again after the design changes. For example, 2 visible factors bind slots 1 and 2
        /// and call Init(null) on slots 3 and 4.
        /// </summary>
        public void Update()
        {
            List<Factor> factors = GetUserDefinedFactors();
            int count = 0;
            foreach (FactorLevelsDataProvider provider in dataProviders)
            {
                if (count < factors.Count)
                {
                    provider.Init(factors[count]);
                    count++;
                }
                else
                {
                    provider.Init(null);
                }
            }
        }

        private List<Factor> GetUserDefinedFactors()
        {
            List<Factor> factors = new List<Factor>();

            if (Workspace.ExperimentalDesign != null)
            {
                foreach (Factor factor in Workspace.ExperimentalDesign.Factors)
                {
                    // Every hidden factor is left out, whatever its plate type or root status.
                    if (!factor.Hidden)
                    {
                        factors.Add(factor);
                    }
                }
            }

            return factors;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Slots are disposed only on an explicit Dispose. The list is then cleared.
            if (disposing && dataProviders != null)
            {
                foreach (FactorLevelsDataProvider dataProvider in dataProviders)
                {
                    dataProvider.Dispose();
                }
                dataProviders.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
