using System;
using System.Security.Cryptography.X509Certificates;

namespace Fenterix.Tests
{
    /// <summary>
    /// Self-signed test certificates with their private keys (PKCS#12, password "test"), made for
    /// these tests only: "Galdedor[DataEncryption]" with a 4096-bit RSA key, as the data encryption
    /// certificate of an installation, and "Other" with a 1024-bit key.
    /// </summary>
    internal static class TestCertificates
    {
        private static readonly Lazy<bool> DataEncryptionInstalled = new Lazy<bool>(() =>
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                if (store.Certificates.Find(X509FindType.FindBySubjectName, "Galdedor[DataEncryption]", false).Count == 0)
                {
                    store.Add(DataEncryption());
                }
            }

            return true;
        });

        /// <summary>
        /// Makes sure that the user's My store holds a data encryption certificate of an installation, which the
        /// essential layer's data encryption (DataEncryptor.Instance) and the server program read from there: the test
        /// one where the store lacks it. Every test that runs either calls this first.
        /// </summary>
        public static void EnsureDataEncryptionInstalled() => _ = DataEncryptionInstalled.Value;

        public static X509Certificate2 DataEncryption() => Load(DataEncryptionPfx);

        public static X509Certificate2 Other() => Load(OtherPfx);

        private static X509Certificate2 Load(string pfx) =>
            new X509Certificate2(Convert.FromBase64String(pfx), "test", X509KeyStorageFlags.Exportable);

        private const string DataEncryptionPfx =
            "MIIP6QIBAzCCD68GCSqGSIb3DQEHAaCCD6AEgg+cMIIPmDCCBc8GCSqGSIb3DQEHBqCCBcAwggW8AgEAMIIFtQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMw" +
            "DgQIXviSIKS3U68CAggAgIIFiMeRA5BmJuuY+HmRzQSS2VEWJpGFcAcBhDWI+NXyXda0VGk4ypTM0/mOK+R8XxuyqLiPdPsPyiaiqLjBPDHofPuFLBAach6y" +
            "xgRTfo9yxiJugmTnnJSEVjosrKPza3950iwwAFiMS9X0Mmx+40RD9yUBvPs+myU5INrEHTq/JUCxH7/kpy7FvzJoNARrqIcJny/VzrWJWvfwS8xrHxrqgsc3" +
            "VrqU+0pF4+een+k3cIn9JKSPGc1KnBlKeaUSpiT4lqCgaaPO875cVKEedo6XorOuXIrVmx0SYOCeWtNGd64jfuLLFFFt6T2Z3UkFjZLvZHs1YdkMwjarjE1F" +
            "vlhZ/Yc6YONWQmtxrfwSH+TaaceexqgPrCCLcTDsHJmYS4rcEzK/Li5dopChOF5Lx3BA5HTGR9afksLDe+c8zo3lM3+ecq4FAwIO6LBucX+g5BGRCAx8+oyQ" +
            "X6K9bbMv73NK/WeJQ364VLPyehC2jNuQ7QYMi81MDLVhnNGqrx09BwxpXPVUe4WYjuE5l+6zSeOKvFHTq2BVudtDQbkgmwd1XO1f1IJjcpO3/wyAEZyUgaZF" +
            "ZtseFprTGMvNpqJWpcSEYaUw9Q2q7IWyfZILEFwL9qFzx7EsTiJ6JpTQWAX2t+uRJ+TXE1TyHR54aAYH7jqMoQkzVHUXQU1CuS+CPA9ANng3Ylkxp3AfmZVz" +
            "ydKjnpPsHSlR+BN8d2anqLF5BDobF1d54Qk0ITHvgm/o72klOik5a/FBlLB6Jum3M93wnQxkWdPCMy7pZZtwmYuVv+KrLeyZP8yM5/JDWQWaXEOdQR+UbQnL" +
            "iKprppGTWpwO2nB9fppkq3ZSfMClPNfXaPhBuCJC9JpEWwj9JvN795lsTJDKmr3VfuBuyHvMrsJwx2Cl58NiO1eMk/Vh7aH7m9SwXqtewtZGtogLAQj84ju0" +
            "3RkeoyG+hid4bNlHVnl/QuZZSilTnyh5QKJFoI66cSuYjrsbah2iM4igO/75PjhZlmNkO5z81wGRR0F51CCoFST7IcEPwPFqp5kXdX7POUO60a0PJVYMJk+j" +
            "hElR+v03knIyO16d79TdCtEiaAHTQ/tgDLvnMRh3/fW19OXtcGy9s8TmANZcnMhQxdf+D6r4TFfwiQ9Bw8phJ5PJ+PZvQ3NYACTe2vgTBvj7yEwHtYlrzcI3" +
            "GAsEh9c4MCgQN+DnmdAyiS75Z5JAusKrh7CKSf67KkTzpIlovAfV/cul+n1MioffCDAaPSour1h4XHJmdhyt891eJ0vMUzEnFdvFM1QupcI5n7L4NJ5YyGE4" +
            "EHkxvHfftzbzNHIq7CooDoGkSIjAbLJFZjbzAohGH/7dcRcpnwfQbpsal63OrpDYoQOQxZsZAiYmEGuKr70KDvgrp/F+1N48DXqJ768NqpoCL+o7A9yepFet" +
            "EDZFo3o8lYnqa+ByAiky6MfuBbL2KXcLi4Bzo06eVJS3LnmSA2fl4CN+mxqX48a+0TztQWeOe8M0ZUCTwLOnaZkV9j/uWne9tJ2PpxJV+HO+SzD0AVSnYENX" +
            "vwjLJYbTicc1qWkhEaCgUIwZLIrWJ/pG9KdxBTPmRBYunepB7NDKFwOXkAVoKOSfFfXXjNeZ8V0gVAN9Uwzo7jflkUiQoDC83A3Z54dkHTbw3Q8W8nCZZJ7N" +
            "0fJWOEytbrIO7+0i0LSO8M3I4G1WwBdrRWzFbVYBKpZrjJSilqpPlvQTg+65DP7wbVfaQXCdZfv7NJPgxKeo6FVLTZMEmZ4PbWgvYXRq4v/M5ZPtz3zXC/x1" +
            "ngJlmGSUBQT92xztnqHMoIfaQJZ/zUoofbt7hXMP8SBqzxp4Wo+/cIkpK6oCikFCc3mwL4IfO7ylhkR0pyaVwTSsSZF+Jq4XkCm3b4amByN+Si5d5zCCCcEG" +
            "CSqGSIb3DQEHAaCCCbIEggmuMIIJqjCCCaYGCyqGSIb3DQEMCgECoIIJbjCCCWowHAYKKoZIhvcNAQwBAzAOBAjju45a42Xt/wICCAAEgglIZBrHgnoPqcgI" +
            "YAsHZ3OqgeIpAB4XcO00zqlQtlY66AlRY+YdktX/4vwvRQPkNe9AqwAJnUMhRvKXnZg0HNmTDNFSl2mOww93RqSjOH5rxTuf1IEJjpAJEe0i5ACh5Zk3xiur" +
            "BcYgY31jgL5TchFFNgcIZpbU+ETDyguJB5oY9tsVFYEuxqS2/7uMuobIoUoPN8kOIqKYPSdOeXLNJjBQUj24ZrRVVhsvWhgIoSqJ8DbHxg8b34Po/x9FJaJ7" +
            "UQx4mObUoPdh+AiKBRoGMhm5CVc8dyeVLAfSLHpRgTXEy+ypUqedNTEwfGdDx/saIU2FRyaUwQ77x+wmJBgJJgsGSWF3+R7mBCa7ChZfqLMu+AAMm791hv6c" +
            "UqRJqa+0QlRby/PG/4HjBbFJot2Nq5xt80k+GXjMKuuUW2kgR4G4aXbmI14HNd9Ne4rDr9tjQpGbLLmAS4o9elxtP/Ulp9T6ZoegyoI3LJ8sn0n2Xws6knLu" +
            "xAuPc03qXbRLnvZudKgCRs1c/sE+qCAgxST0kEv2nJsaYP7IZGUszR33OAlZOSOxAQbnIolGso5buluKF0sHfvwZHzdHgF4Y6YTew8WwqVB+4qwkK9yFAlXI" +
            "QN4D2duW8fp6vs6UjD45Q3Fnj+p+kOsocv9qAzraHNKRDn4/zwBToiorQMRa8LaozXhs7ySW7ZRPeNcNu6S4k8d+wwJvRFHk27ZpC8wmI3mZNhfobjcfa/4P" +
            "U+IakczssiKwcdZL4A1aDmeD3mGyZqxZotQdx/Pa7eDi1g3vF1vgYWV6tPuRVgh0AjuDpukpp7/hbisQjWQZsD0PeHHh9YLMhDgRXUZqvdRo0OPji2IWIni5" +
            "FK1JlgxvXpE9WFcZoMR1MK2fiw83TgoK36/m1fp9XmJ69BMi9eYHUdvhoo1zVLQI/T2K6kjG6y5KqNCJgU7fl+h9oRn8MKpF+D+tUIsMf4v80WatABqsPNkt" +
            "fXk1vs+4OovzaMT1dAlrzRGl9zK5vJeR/gsryFhDlsaqYBTz3j1jH5Lmb/6M7zex5aBF1OspxX7HJiHQMrAnl1HOG8ZgZ2an9NMO3MPGsU2X5Ww9ZD59/sXK" +
            "7lv86zsrhqSUpYPjqV8Zu5GtDpGKgkJBsPguXg8ZkIbaQ5l88bgx7qDt6EeFujo62Z/A8uJybm62gP3n9vL0aqmgqoQwNNIhtM7//3b/QDDgrYNbEskqsqm6" +
            "1PAFCNBCyWuXaXC1/Ni0ziJnuZf77uP1E5p9P9MOnrtYLyEYxAYtm6OUoF1rX8RUbdD2xcqKW5rp1CtVTYjyPIutlHpjsam+Su5nuwdi0CshQt8PP+crBxJK" +
            "KBwMuij+Ol8dvg2psS7AACL3RQpq8TK7ZD4s2FJqrSlKf6VFzrvlEg1nOc6WI3OjxF9gTrnUljOaU1feOj9d3iun6rH6ZL9LRtgshT8F0rk6UX1SPYjnaKbz" +
            "CeIqnWaBpmE4NPOxrOZR2xgasHcbAduCuO0aEnGp0As3z27imTSNiWGxpIhEEQhU1vLkSQtqB96Dp1dUmq7WL0aM/wx8yw+eMLaUgSn0DAETFyxX0zmjOtH5" +
            "Me1Wuv6LGSvfqpKXGyC7NCyavjLqdbE+E3OKqCZHQVeoc7JVl7bN7SmEbulj7oVzvMjMj0WZH27ffiTriUKNcX8zZb6WFa/xTv+WBMjd8gJxXwQ7GEWD5SFD" +
            "Pna2EqzK87jfVSlFkXU0yJKVxG8pXuEolD939fIAl4G/fOPkLdox27IEv9Tk6Af+3uCEUYd5CqrbS+w/x0TioRGIYnHsAAVMoOTqDGMdGDMghWy3cN+opjgr" +
            "9N6MY8nfdTiuPC70IAWbRi1QDAvqhKmDivkL7jAG1q3H0sZ8kg6OP+1aY//MyT7Ta+KqrgYhvXgbDT801zNu7sz9omXAKSUldlZPlhZaduUqk6D7jNchpGy7" +
            "qk/xKhkQxnlfp5wy9CJKVXFI0R1dwBWYQdh+uJRTTPnoXu1m2bIlfDE3E2pvHbGwRjlaGui3hZoSw5wwKmd8cNjlUKgfZEDye8u6mDs9SdtEdbQMLdXs8wnQ" +
            "tHNfiHgEpMJuUMdBEBbI110mA+t+eE00gcFSUDr7CIKCQuOY/j4q8kIyg5ZgepoYJzgDmVz2XX2osli5AuG7Sp+wNIGPHh72dx58Ik4ne9K1BRiTSq4PkRRg" +
            "Xw02okdhl+fenHAiaLIa4foiNJwXS0bxleBSt8Bg5GLGIa+T3daFUucwgmOYyUdqqEu/1GKcm2Zb/jO1k9FY/xodExyECz498vbYotFETLrej+7x728zeGpu" +
            "EvZkhJABeG/0OIJxy1xBL6n8m30Wa6TYRN3JYmXzLxFhA+dsckPbT5KIVKa7YcG2/FhQDV4ZxT1UarYqTEh0VjhcrFJ/Q8eqlid1cnRSI1s1G+BXNyYOuJjH" +
            "9MBv9+WGX0Z6ATsI43yvWXsih5Byul7I8H4riWrHFEjE7NvvHL1ZpTOkH0r10ETGEfO7w9L7EUlvSddSN/8FikvnUtskEONQm1mM1TT33w1Tj/Yos5CbjXqU" +
            "BZJiJsRB1JM+ievFjjNCtxEqsb5mh9TH81rzymyV4PNzw1bV8UFD2vNLkku/QjvtYiVcttGKj+vSQSZEqz1oHcECySZP7PHQWkMSSEM6czH1G5xZYQApAIfz" +
            "dnvrSHZ/67s8ueVnSn8ZwxItUY5C82brZMGA3u4UaefeAlTShcYNTg2ZPcC1IQoyMGbd9c/iI6a6Jmfeu7DxngvbMybCxPz7pm7RJbcQifb65gLUqcK0ImUc" +
            "wPvCcgP4bEtKjrkySPpADeHuxZpMxF3trv5LILYvBJ2C5kCg/UJwvuDHSc4S/aTbtLpAiJyrg5ysYg3kWHTZfhGw/x1UYR/1HrOFde5mbyfrckspjoUC6/8I" +
            "LjhDNoOHbvZELNKiDbFulPZOG1ZKf5qLeV/fBCA05PpXLk2m/gMXXHxKen93meVimcSgFdeP822UAS9r7cwZSAjc+5zLev1Hb5JBGx0vY8pxqnLuiOp9Fvz9" +
            "qlaaFHiqn0gPrFQIyTkMYu2S/jSjTmZy8lxnYeK4CZY2VeDZtF7R4jKswzS+fei7KhPIC3RSagv8Xf9Y+Q0wU1Z75e3j9egz3kcIZM1/x15rQ6vTdN5YcMz3" +
            "utNmqudiYSMbac5IQoZogDHJitpQx9RSRLd/MSUwIwYJKoZIhvcNAQkVMRYEFHgQp6lHUG2uIQOZtyC6AKiglw6sMDEwITAJBgUrDgMCGgUABBQYUDLWStNn" +
            "M82vldYaR/eB7hcO/AQIyub1rodJHogCAggA";

        private const string OtherPfx =
            "MIIF+QIBAzCCBb8GCSqGSIb3DQEHAaCCBbAEggWsMIIFqDCCAqcGCSqGSIb3DQEHBqCCApgwggKUAgEAMIICjQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMw" +
            "DgQIEVbSRHKshRYCAggAgIICYNp4GQY50V9Bvg+R7hIJ/7r/VzR5JZWSo0JIk5CPg2NBBro2jiiN8Z8oU+RWH8/NVDMxJixTXocM2EPb1omNklG032DOZsGi" +
            "SRGi1OwJPZp3tjGzgPyga0uObly6yebFF3nlf8WkGoSxUd8+5OmQlQYzdAxdlBOfViqsXPKIs//tkVppetISVEAEasD8Qyyloo7EAMRHtZMyjcGNRR1xG6LT" +
            "ch3Yo/krngBmcPG2XR/AWIiuj4U3QhDncibBV7r+jEAM2+TcFfz+NFTGVecb7wT86jXjD1JRznshm39CIUhfJunczcseTKIxPrdTW3bPJ/hTYYLDbxeKkhjn" +
            "Z9X+MeF7kYRwUYvzphiz25ivWDHxavioj3UOFpJ/uMAppdorvtJPX7AlYdD8bzVjARi30faK5FqryX7UQuEIop4p6LOtXwhimgtol1IuwgCng9UTYb7+wrDm" +
            "+qQwfOT+3qzdVKfzCBJ/UTW0hp6blP5oQCrxRzhA8GE8iplbD5z9twgUYUfB4U+euH6NeOt1FQ6TaAmC6W5Igbd3t6ghtYr5OySqboRyuGI7EAmLSOVdG5b3" +
            "zYjUPz89FaIzm6uBahUOj+p+juhg0A9y0M9heRIoxpY64qwMxTYgAcAaUxdZmTHbEWXo9hsUvluSh19hgsKnSoaPWbwsY2F1WaNU3cRC/KOMqYV59JMhAk1G" +
            "ZtgV6QDYSYA0N8K4ikSKVplkOL5lmCiFc66tOCGyRXhpjuhcZt1/vQ7XhlETGk8F0X9SZ66/GkF4p05F+GI7cf0LFTfKeVi/h3FaspFrXkIYVvCsIjRjMIIC" +
            "+QYJKoZIhvcNAQcBoIIC6gSCAuYwggLiMIIC3gYLKoZIhvcNAQwKAQKgggKmMIICojAcBgoqhkiG9w0BDAEDMA4ECPl4wmEdNkyPAgIIAASCAoAlh1To3ZnO" +
            "mfjwmfsjFdK83TO+elUd3Ls1Gz/rUm84D1WAWH7GPFOG/SzJBLl/Mei0TrbCXCz5RQX2G74XoYRvywsCXwdBXN+iudy6UE2iEyZazTZ9eBUh5fcucnFphhwR" +
            "vowvqx/36Y3ER9IquSqGKudKXe7lvi1q1xDzep12eXVIyqmQ98RAmU19aEcZl6hNicVzxW+b1wRplIwvUj+Y8OUo5LJjyza6TIEVj1fMNngZgINV4uL59XU0" +
            "/1Cv7m9U0kFRrtoZ4Gs4hXSAiGvDARY0KpKzx6IP+NmZ5BE9Obx/WIlZhFnLBc83D5Jj3tSqEyvhjWG2GjiTwGOONFPhGlRXLMsQYLS0KrZum8cOE5YBHDXq" +
            "UUPLPYrB7dRvXDVzFpI2Y0g11d2O6Oz5x6EP9Y91mCRetGa9RRp/tF88DhCgHEB+3hpTFVxqkUB0UcVb6IL/slaOucHWhwcccl3Vi7NTRgtLo22h8mWZh6sG" +
            "G3LD4yWkRrq81x+07CyiCjq0pRPC5LjzY1KItz8BppId0emkci/h4dompMgypENjJic7FnVOIuqTk+654hnh/4aEYNWht07UsQYABDdgneLrmbmsGzy/CAef" +
            "DopkDoQTDJ6T6Fwmd3C8sdlDmG48TMbIIF4tssjYqGTtbG71pVbEzmenp2efior9lFtkp/U+w0sPXzvb6TNFet6sEGkJGrfk8GGgC5NSOa/iKJJIljoEpeqH" +
            "H2Bmz3eZeVKOwg2T/vVBUTR8Wfinlzr8MUXv7sqUjPCtLVEY+IAcYi7EmTUHMhjJL7YrC7Fw5To7WPydPVxrRHzl0EZ7Zm0612sNHryRLuP5V2T+0La8d9Be" +
            "gqY4MSUwIwYJKoZIhvcNAQkVMRYEFK0aNXe7NnCUvFkDpd4pQPRyeq/BMDEwITAJBgUrDgMCGgUABBQtNAsYM96lk6gQ5+EcuW8fNGsgugQIRzEWuF2c2fUC" +
            "AggA";
    }
}
