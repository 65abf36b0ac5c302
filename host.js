// The library's Node host: loads QuabeVan through edge-js, as the Node application does, and calls
// one function of one service.  Usage: node host.js SERVICE FUNCTION [JSON]
const path = require('path');

// Settings for this machine, where they are not set yet; Mono reads MONO_IOMAP when edge-js starts it.
const settings = {
  MONO_IOMAP: 'all',
  REDIS_SERVER: '127.0.0.1:12000',
  SMTP_HOST: '127.0.0.1',
  IMAP_HOST: 'localhost',
  TPCORE_DB: path.join(__dirname, 'tpcore.db'),
};
for (const [name, value] of Object.entries(settings)) {
  if (!process.env[name]) process.env[name] = value;
}

// Mono's native helpers (libmono-native) resolve the runtime's symbols only when the runtime is
// loaded globally, which edge-js does not do: the host runs itself again with the runtime preloaded.
if (!(process.env.LD_PRELOAD || '').includes('libmonosgen-2.0')) {
  const env = { ...process.env, LD_PRELOAD: 'libmonosgen-2.0.so.1' };
  const run = require('child_process').spawnSync(process.execPath, process.argv.slice(1), { stdio: 'inherit', env });
  process.exit(run.status === null ? 1 : run.status);
}

const edge = require('edge-js');
const build = path.join(__dirname, 'build');
const [service, name, json] = process.argv.slice(2);

// The SQL Server stand-in is registered before the first context.
edge.func({
  assemblyFile: path.join(build, 'SqlServer.StandIn.dll'),
  typeName: 'SqlServer.StandIn.StandInConfiguration',
  methodName: 'Register',
})(null, true);

const invokeService = edge.func({
  assemblyFile: path.join(build, 'QuabeVan.dll'),
  typeName: 'QuabeVan.NodeFunctions.NodeFactoryService',
  methodName: 'InvokeService',
});

const functions = invokeService({ service }, true);
const answer = typeof functions[name] === 'function' ? functions[name](JSON.parse(json || '{}'), true) : functions;
console.log(JSON.stringify(answer, null, 2));
process.exit(0);
