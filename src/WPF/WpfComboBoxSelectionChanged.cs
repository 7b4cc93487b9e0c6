/*
 * Carries a WpfComboBox's new selection as an event. The constructor, usable only inside this
 * assembly, hands the sender to TimeEvent and keeps the index and item, and ToString adds both to
 * the inherited text for logging.
 */
using Selvinex.Common;
using System.Windows.Controls;

namespace Selvinex.WPF
{
   /// <summary>
   /// Provides information to the handler of the SelectionChanged event
   /// </summary>
   public class WpfComboBoxSelectionChanged : TimeEvent
   {
      /// <summary>
      /// Gets the index of the currently selected object
      /// </summary>
      public int Index { get; private set; }

      /// <summary>
      /// Gets the currently selected object
      /// </summary>
      public object Item { get; private set; }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="sender">Sender of the event</param>
      /// <param name="index">Index of the new selection</param>
      /// <param name="item">New selected item</param>
      internal WpfComboBoxSelectionChanged(WpfComboBox sender, int index, object item) : base(sender)
      {
         Index = index;
         Item = item;
      }

      /// <summary>
      /// Prints the internal values in a formatted way (for reasons of logging)
      /// </summary>
      /// <returns>Logging message</returns>
      public override string ToString()
      {
         // The inherited text comes first, followed by Index and then Item, so every log line
         // starts with the base event data.
         return Strings.WordSequence(base.ToString(), Index, Item);
      }
   }
}
