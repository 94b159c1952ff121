/*
 * Fetches shop token data from the shop subsystem's open API with HTTP GET, looked up by mallId,
 * appId or user name. Each public method only builds a query path with an escaped value and passes
 * it to GetResult. GetResult joins that path to ApiRoot, makes at most two attempts, and returns a
 * copy of the requested node when the JSON reply is an object whose numeric code is 0. The client
 * owns the HttpClient it is given and disposes it.
 */
using System.Text.Json;
using MAX.Framework.Commons;

namespace Store.Shops.Services;

/// <summary>
/// 店铺子系统 open api 的薄封装：按 mallId、appId 或用户名拉取店铺令牌。
/// 每次直接调用子系统接口，不带 token。
/// </summary>
public sealed class PddTokenClient : IDisposable
{
    /// <summary>
    /// Dispose disposes this HttpClient, so the caller should not use the instance it passed in
    /// once the client is disposed.
    /// </summary>
    private readonly HttpClient _http;

    public PddTokenClient(HttpClient http)
    {
        _http = http;
    }

    /// <summary>
    /// 子系统 open api 根地址，以 / 结尾；Startup 按配置 Shops:ShopApiRoot 设置。
    /// </summary>
    public string ApiRoot { get; set; } = "https://shop-api.example/prod-api/api/sys-api/system/open/api/shop/";

    /// <summary>
    /// 按 mallId 拉取：返回 data 节点。
    /// </summary>
    public Task<JsonElement> GetToken(string mallId, CancellationToken ct)
        => GetResult($"info/forPdd?mallId={Uri.EscapeDataString(mallId)}", "data", ct);

    /// <summary>
    /// 按 appId 拉取：返回 data 节点。
    /// </summary>
    public Task<JsonElement> GetShopToken(string appId, CancellationToken ct)
        => GetResult($"info?appId={Uri.EscapeDataString(appId)}", "data", ct);

    /// <summary>
    /// 按用户名拉取：返回 list 节点。
    /// </summary>
    public Task<JsonElement> GetTokens(string userName, CancellationToken ct)
        => GetResult($"list?userName={Uri.EscapeDataString(userName)}", "list", ct);

    private async Task<JsonElement> GetResult(string path, string property, CancellationToken ct)
    {
        // 子系统根地址取自 ApiRoot（可由配置 Shops:ShopApiRoot 设置）：所有接口共用 shop/ 基路由
        var url = $"{ApiRoot}{path}";

        // 重试 1 次（共 2 次）：抖动 / 瞬断兜底；其他异常直接抛出
        var attempt = 0;
        // Retries are not limited to exceptions. A non-success status, a code other than 0, or a
        // missing property also reaches attempt++, so the request is sent a second time.
        while (attempt < 2)
        {
            // Cancellation through ct escapes because of the when filter. An
            // OperationCanceledException raised while ct is not cancelled, such as an HttpClient
            // timeout, is retried instead.
            try
            {
                using var response = await _http.GetAsync(url, ct);
                if (response.IsSuccessStatusCode)
                {
                    var stream = await response.Content.ReadAsStreamAsync(ct);
                    // The document is disposed at the end of this scope, which is why the returned
                    // element is cloned first.
                    using var doc = await JsonDocument.ParseAsync(stream, cancellationToken: ct);
                    var root = doc.RootElement;
                    if (root.ValueKind == JsonValueKind.Object
                        && root.TryGetProperty("code", out var codeElem)
                        && codeElem.ValueKind == JsonValueKind.Number
                        && codeElem.TryGetInt32(out var code)
                        && code == 0
                        && root.TryGetProperty(property, out var prop))
                    {
                        // Clone copies the element out of the document's buffers, so it stays
                        // readable after doc is disposed.
                        return prop.Clone();
                    }
                }
            }
            catch (HttpRequestException)
            {
                // 重试
            }
            catch (JsonException)
            {
                // 重试
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                // 超时重试
            }

            attempt++;
        }

        // Every failure ends in this one AppException with code 2001 after both attempts, and the
        // underlying exception is not attached.
        throw new AppException("获取店铺令牌失败，请稍后重试", 2001);
    }

    public void Dispose()
    {
        _http.Dispose();
    }
}
