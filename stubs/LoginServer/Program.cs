// Stand-in for the vendor's sign-in server, which cannot be had here. It answers the requests of
// src/Models/Login.cs from the accounts in accounts.json and the guest codes it issues, all kept in
// memory, and adds POST /otp/guest/enter for the vendor's service site where the shop owner types
// the code that the POS shows.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();

var accounts = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
var codes = new List<GuestCode>();
var gate = new object();

app.MapPost("/login", (LoginRequest request) =>
{
    lock (gate)
    {
        var account = accounts.FirstOrDefault(a => a.id == request.id);
        if (account == null || Sha256(account.password) != request.password)
        {
            return Result(100, "wrong id or password");
        }
        if (!account.pos_snos.Contains(request.pos_sno))
        {
            if (account.pos_snos.Count >= account.pos_limit)
            {
                return Result(101, $"account {account.id} may sign in on {account.pos_limit} POS terminals");
            }
            account.pos_snos.Add(request.pos_sno);
        }
        return Result(1, "", Token());
    }
});

app.MapPost("/otp/guest/issue", (GuestRequest request) =>
{
    lock (gate)
    {
        var code = new GuestCode
        {
            inserted_idx = codes.Count + 1,
            pos_sno = request.pos_sno,
            otp = RandomNumberGenerator.GetInt32(1000000).ToString("D6"),
            expires = DateTime.UtcNow.AddSeconds(180)
        };
        codes.Add(code);
        return Results.Json(new { rtn = 1, message = "", code.otp, code.inserted_idx });
    }
});

app.MapPost("/otp/guest/check", (GuestRequest request) =>
{
    lock (gate)
    {
        var code = codes.FirstOrDefault(c => c.inserted_idx == request.inserted_idx);
        if (code == null)
        {
            return Results.Json(new { rtn = 100, message = $"no code has inserted_idx {request.inserted_idx}" });
        }
        if (!code.Live)
        {
            return Results.Json(new { rtn = 101, message = "the code has expired or been used" });
        }
        if (code.entered)
        {
            var user_sno = accounts.FirstOrDefault(a => a.pos_snos.Contains(code.pos_sno))?.sno ?? 0;
            return Results.Json(new { rtn = 1, message = "", user_sno });
        }
        return Results.Json(new { rtn = 2, message = "", expire_date = (int)(code.expires - DateTime.UtcNow).TotalSeconds });
    }
});

app.MapPost("/otp/guest/enter", (GuestRequest request) =>
{
    lock (gate)
    {
        var code = codes.LastOrDefault(c => c.otp == request.otp && c.Live);
        if (code == null)
        {
            return Results.Json(new { rtn = 100, message = "no such code waits" });
        }
        code.entered = true;
        return Results.Json(new { rtn = 1, message = "" });
    }
});

app.MapPost("/otp/login", (GuestRequest request) =>
{
    lock (gate)
    {
        var code = codes.LastOrDefault(c => c.otp == request.otp && c.pos_sno == request.pos_sno && c.Live);
        if (code == null)
        {
            return Result(100, "the code is not valid for this POS");
        }
        code.used = true;
        return Result(1, "", Token());
    }
});

app.Run();

static IResult Result(int rtn, string message, string token = null) => Results.Json(new { result = new { rtn, token, message } });

static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

static string Sha256(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

class Account
{
    public string id { get; set; }
    public string password { get; set; }
    public int sno { get; set; }
    public int pos_limit { get; set; }
    public HashSet<string> pos_snos { get; } = new HashSet<string>();
}

class GuestCode
{
    public int inserted_idx;
    public string pos_sno;
    public string otp;
    public DateTime expires;
    public bool entered;
    public bool used;

    public bool Live => !used && expires > DateTime.UtcNow;
}

record LoginRequest(string id, string password, string pos_sno, string login_status);

record GuestRequest(string pos_sno, string otp, int inserted_idx);
