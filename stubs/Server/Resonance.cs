// Stand-in for the game's server: soul resonance of a received reward character with its trained copy (a gacha's is in Draw).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
    public sealed partial class Store
    {
        /// <summary>
        /// A character received as a reward (a gift, a mission, a box) while a copy of it stands at its level limit resonates with that copy instead of
        /// joining the box: the copy's limit rises by one. Answers the SoulResonanceModel, or null when no copy is at its limit.
        /// </summary>
        public Dictionary<string, object> Resonate(Account a, int mstCharacterId)
        {
            int max = MstCharacter(mstCharacterId).I("level_max", 1);
            var copy = a.characters.FirstOrDefault(c => c.mst_character_id == mstCharacterId && c.level >= max + c.level_max_plus);
            if (copy == null) return null;
            var before = CharacterJson(copy);
            copy.level_max_plus++;
            copy.updated_at = DateTime.UtcNow;
            return new Dictionary<string, object> {
                ["user_character_id"] = copy.id, ["mst_character_id"] = mstCharacterId,
                ["before_status"] = before, ["after_status"] = CharacterJson(copy), ["bonus_rewards"] = null,
            };
        }
    }
}
