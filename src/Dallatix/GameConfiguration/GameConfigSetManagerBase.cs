/*
 * Holds a production config set and a list of all config sets, which a subclass fills in through
 * its protected setters, and hands them out to callers. Choosing a runtime set forwards the same
 * object to both GameConfig runtime setters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dallatix.GameConfiguration
{
    public abstract class GameConfigSetManagerBase
    {
        protected GameConfigSet productionGameConfigSet = null;
        protected List<GameConfigSet> allGameConfigSets = new List<GameConfigSet>();

        protected void SetAllGameConfigSets(params GameConfigSet[] gameConfigSetList)
        {
            allGameConfigSets.Clear();
            allGameConfigSets.AddRange(gameConfigSetList);
        }

        protected void SetProductionGameConfigSet(GameConfigSet gameConfigSet)
        {
            productionGameConfigSet = gameConfigSet;
        }


        public GameConfigSet GetProductionConfigSet()
        {
            return productionGameConfigSet;
        }

        public List<GameConfigSet> GetAllConfigSets()
        {
            // Returns the stored list itself rather than a copy, so changes made by a caller show
            // up in later calls.
            return allGameConfigSets;
        }

        public GameConfigSet GetEmptyConfigSets()
        {
            return new GameConfigSet();
        }
            

        public void SetRuntimeGameConfig(GameConfigSet gameConfigSet)
        {
            GameConfig.SetRuntimeCPGameConfig(gameConfigSet);

            GameConfig.SetRuntimeGameConfig(gameConfigSet);
        }

    }//EOF Class
}//EON namespace
