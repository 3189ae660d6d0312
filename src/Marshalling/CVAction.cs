namespace libAdaptiveUIWPF.Marshalling
{          
   /// <summary>                             
   /// Event interface passed to AIR to describe an action must be performed by AIR.
   /// Contains a string providing the action and another string that describes the
   /// parameter for the action.  We may use straight strings in the initial implementation
   /// though it would be more efficient to use an enum, it would be relatively easy to change.
   /// </summary>	                            	
   public delegate void ActionNotifyDelegate(XActionData data);
   /// <summary>
   /// The command id names the host command; the data string carries its arguments.
   /// </summary>
   public delegate void CommandActionNotifyDelegate(string command_id, string command_data);
   public delegate void UpdateNotifyDelegate(XUpdateData data);
}
