using Android.Content;

namespace Software.FileManager_extended
{
    /// <summary>
    /// Row of this namespace's DataAdapter: the file browser's row (PrilaFen.FileManager.DataRowView,
    /// icon, name and type) filled from this namespace's Data.
    /// </summary>
    public class DataRowView : PrilaFen.FileManager.DataRowView
    {
        public DataRowView(Context _context) : base(_context)
        {
        }

        public void Update(Data product)
        {
            if (product != null)
                base.Update(new PrilaFen.FileManager.Data { IsDir = product.IsDir, fullPath = product.fullPath, Name = product.Name });
        }
    }
}
