/*
 * Declares certificate names as constants, most in a Galdedor[Role] form. It also groups some of
 * them into two sets named as pinned: a general set and a RabbitMQ set.
 */
namespace Evvovik.Galdedor.Security
{
  using System.Collections.Generic;

  public abstract class WellKnownCertificates
  {
    /// <summary>
    /// Two root names exist side by side, and both belong to the general pinned set.
    /// </summary>
    public const string GaldedorRoot = "Galdedor[Root]";
    public const string GaldedorRoot2 = "Galdedor[Root2]";

    public const string GaldedorIssuer = "Galdedor[Issuer]";

    public const string GaldedorServer = "Galdedor[Server]";
    public const string GaldedorClient = "Galdedor[Client]";
    public const string GaldedorWelveza = "Galdedor[Welveza]";
    public const string GaldedorOptMan = "Galdedor[OptMan]";
    public const string GaldedorPreviewImageGen = "Galdedor[PreviewImageGen]";
    public const string GaldedorConfigMigration = "Galdedor[ConfigMigration]";

    public const string GaldedorDebugMode = "Galdedor[DebugMode]";
    public const string GaldedorLogEncryption = "Galdedor[LogEncryption]";
    public const string GaldedorDataEncryption = "Galdedor[DataEncryption]";
    public const string GaldedorCodeProtection = "Galdedor[CodeProtection]";

    public const string GaldedorRabbitMQRoot = "Galdedor[RabbitMQRoot]";
    public const string GaldedorRabbitMQClient = "Galdedor[RabbitMQClient]";
    public const string GaldedorRabbitMQServer = "Galdedor[RabbitMQServer]";

    /// <summary>
    /// This name has no bracketed role. It is the only one that appears in both pinned sets.
    /// </summary>
    public const string GaldedorLegacyServices = "GaldedorServices";

    /// <summary>
    /// The general set holds only the two roots, the server name and the legacy name. The issuer,
    /// client and purpose-specific names are not in it.
    /// </summary>
    public static readonly IEnumerable<string> GaldedorPinnedCertificates = new List<string>
    {
      GaldedorRoot,
      GaldedorRoot2,
      GaldedorServer,
      GaldedorLegacyServices
    };

    /// <summary>
    /// The RabbitMQ set holds its own root and the legacy name, but not the RabbitMQ client or
    /// server names.
    /// </summary>
    public static readonly IEnumerable<string> GaldedorRabbitMQPinnedCertificates = new List<string>
    {
      GaldedorRabbitMQRoot,
      GaldedorLegacyServices
    };
  }

}
