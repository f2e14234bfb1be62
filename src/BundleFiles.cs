/// <summary>
/// Lists the files the installer unpacks, each paired with the lowercase hex SHA-256 digest that
/// Extract requires of every copy. Version and BuildId together name the install folder.
/// </summary>
internal static class BundleFiles
{
    public const string Version = "0.3.0.1";
    public const string BuildId = "d273660aaa68dc8c";

    public static readonly string[][] Items;

    static BundleFiles()
    {
        // Each inner array holds the file name at index 0 and its digest at index 1, and Extract
        // reads only those two slots.
        Items = new string[][]
        {
            new[] { "TordaTra-Chat.exe", "5ae6fa0c4a44201d8d63c334e2f0ed4be8693fd00b0e5d96ba039f08209cfd08" },
            new[] { "TordaTra-Worker.exe", "a82244e81c3db702b631069db28f36d281764d317c639f11af7cc9e53b5ea455" },
            new[] { "Microsoft.Web.WebView2.Core.dll", "e6f54c8ce208e3797c427d01ad671b47cb25abc85604753d6ec2546d0ffef550" },
            new[] { "Microsoft.Web.WebView2.WinForms.dll", "cc3d2937c350a4f5e20399855bcab4fe695a395308feb2ed67394faa6a1ae849" },
            new[] { "WebView2Loader.dll", "c66e4a92fdc7a216118e43b7a5024ea2200e8c43f9310bf20d96a0084f82c5bc" },
            new[] { "tordatra.ico", "4f95413ff334f6a666274b8cbe999de308d5913535e0e2b65e3fb8b86741e162" }
        };
    }
}
