namespace TemplateObjet.ParamsControl
{
    /// <summary>
    /// Preset parameters of the theme (colours and fonts).
    /// </summary>
    public class PreParamsTheme
    {
    }

    /// <summary>
    /// Preset parameters of behaviour.
    /// </summary>
    public class PreParamsComportement
    {
        /// <summary>
        /// Default country code.
        /// </summary>
        public string PaysDefaut { get; set; } = "";
    }

    /// <summary>
    /// Preset parameters of graphs.
    /// </summary>
    public class PreParamsGraphs
    {
    }

    /// <summary>
    /// Behaviour parameters of this machine.
    /// </summary>
    public class LocalComportement
    {
    }
}
