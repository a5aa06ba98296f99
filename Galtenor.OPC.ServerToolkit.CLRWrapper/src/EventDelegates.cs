namespace Galtenor.OPC.ServerToolkit.CLRWrapper
{
	#region Event delegates ---------------------------------------
	/// <summary>Handles reading items from the data source.</summary>
	public delegate void ReadItemsEventHandler         (object sender, ReadItemsArgs       e);
	/// <summary>Handles writing items to the data source.</summary>
	public delegate void WriteItemsEventHandler        (object sender, WriteItemsArgs      e);
	/// <summary>Handles activating items.</summary>
	public delegate void ActivateItemsEventHandler     (object sender, ActivateItemsArgs   e);
	/// <summary>Handles deactivation of items.</summary>
	public delegate void DeactivateItemsEventHandler   (object sender, DeactivateItemsArgs e);
	/// <summary>Handles reading item properties.</summary>
	public delegate void ReadPropertiesEventHandler    (object sender, ReadPropertiesArgs  e);
	/// <summary>Handles browsing for access paths.</summary>
	public delegate void BrowseAccessPathsEventHandler (object sender, BrowseAccessPathsArgs e);
	/// <summary>Handles getting the error string for a given code.</summary>
	public delegate void GetErrorStringEventHandler    (object sender, GetErrorStringArgs e);
	/// <summary>Handles locking the server.</summary>
	public delegate void LockEventHandler              (object sender, LockArgs e);
	/// <summary>Handles unlocking the server.</summary>
	public delegate void UnlockEventHandler            (object sender, UnlockArgs e);
	/// <summary>Notification of client data updates.</summary>
	public delegate void DataUpdateEventHandler        (object sender, DataUpdateArgs e);
	/// <summary>Notification of interface CreateInstance call.</summary>
	public delegate void CreateInstanceEventHandler    (object sender, CreateInstanceArgs e);
	/// <summary>Notification of interface BeforeCreateInstance call.</summary>
	public delegate void BeforeCreateInstanceEventHandler (object sender, BeforeCreateInstanceArgs e);
	/// <summary>Notification of interface DestroyInstance call.</summary>
	public delegate void DestroyInstanceEventHandler   (object sender, DestroyInstanceArgs e);
	/// <summary>Notification of client release of the interface pointer.</summary>
	public delegate void ServerReleasedEventHandler    (object sender, ServerReleasedArgs e);
	/// <summary>Handles queries about an item.</summary>
	public delegate void QueryItemEventHandler         (object sender, QueryItemArgs e);
	/// <summary>Handles queries about supported locales.</summary>
	public delegate void QueryLocalesEventHandler      (object sender, QueryLocalesArgs e);
	#endregion
}
