namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// An extension that is linked to a chart, as the designer reads and sets it.
    /// </summary>
    public interface ILinkedExtension
    {
        Chart Chart { get; set; }
    }
}
