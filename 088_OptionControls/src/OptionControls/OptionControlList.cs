/*
 * Checks and searches a list of top-level option controls. Validate lets each control add its
 * identifiers to one shared set and stops at the first collision. Find asks each control in turn
 * to resolve an identifier within itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PaintDotNet;
using System.Xml.Serialization;

namespace OptionControls
{
   // A list of OptionControls entries
   public class OptionControlList : List<OptionControl>
   {
      public void Validate()
      {
         HashSet<string> idSet = new HashSet<string>();
         string idColl;
         foreach (OptionControl oc in this)
         {
            // The set is shared across the whole list, so duplicates are caught between controls
            // as well as within one.
            idColl = oc.CollectId(idSet);
            if (idColl != null)
               throw new ArgumentException(
                             string.Format("OptionControlList contains two times the enum identifier '{0}'", idColl));
         }
      }

      public OptionControl Find(string id)
      {
         OptionControl ocb;
         foreach (OptionControl oc in this)
         {
            ocb = oc.OptionControlById(id);
            if (ocb != null)
               return ocb;
         }
         // Reached only when every control returned null for the identifier.
         throw new ArgumentException(string.Format("OptionControlList does not contain identifier '{0}'", id));
      }
   }

}
